using System;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using BrainEngine.BrainGraphics.Rendering;
using BrainEngine.BrainGraphics.Shadows;
using BrainEngine.BrainGraphics;

namespace BrainEngine.BrainGraphics
{
    public class ShadowMapEnginePSSM
    {

        #region SetUpMethods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="soft">true to use blurred screenspace shadows</param>
        public ShadowMapEnginePSSM(bool soft)
        {
            // Both the screen-space target and the blur are created whatever this is set to. The
            // mode can therefore be switched later through the property.
            m_UseScreenSpaceShadows = soft;

            //Make all textures and rendertargets
            CreateTexturesAndRTs();

            //Make the frustums for each split
            for (int i = 0; i < mFrustums.Length; i++)
            {
                mFrustums[i] = new BrainFrustum(Matrix.Identity);
            }

            //Sprite batch for drawing the screenspace shadows
            m_ScreenSpaceBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);

            //Bias matrix to go from light clip space to texture coords, offset by half a texel
            float texelOffset = 0.5f + 0.5f / BrainRoot.EngineSettings.ShadowMapSize;
            // Maps light clip space to texture space: x and y go from [-1,1] to [0,1], with y
            // flipped because texture rows run downward, and depth is pulled slightly toward the
            // light so surfaces do not shadow themselves. The extra half texel lines samples up
            // with texel centres. For example, with ShadowMapSize 1024 the offset is 0.5 +
            // 0.5/1024, about 0.500488.
            biasMatrix = new Matrix(0.5f, 0.0f, 0.0f, 0.0f,
                                    0.0f, -0.5f, 0.0f, 0.0f,
                                    0.0f, 0.0f, 1.0f, 0.0f,
                                    texelOffset, texelOffset, -0.00005f, 1.0f);

            //Shadow caster effect and parameters
            mShadowCasterEffect = GraphicDevice.ShaderManager.GetShader(ShaderList.ShadowMapsPSSM);
            mLightWorldViewProjectionParam = mShadowCasterEffect.Parameters["LightWorldViewProjection"];
            mShadowCastGeometryTechnique = mShadowCasterEffect.Techniques["RenderShadowMap"];
            mShadowCastSkinTechnique = mShadowCasterEffect.Techniques["RenderShadowMapSkin"];
            mShadowCastWorldMatrixParam = mShadowCasterEffect.Parameters["WorldMatrix"];
            mShadowCastSkinnedMatricesVS20Param = mShadowCasterEffect.Parameters["skinnedMatricesVS20"];

            //Shadow receiver effect and parameters
            SetShadowReceiveShader();
        }

        /// <summary>
        /// Make All shadow textures and rendertargets
        /// </summary>
        private void CreateTexturesAndRTs()
        {
            //Make Helper
            m_PSSMHelpers = new PSSMHelpers();

            //Create Rendertargets
            //The shadow texture ones
            m_ShadowTextureRT = new RenderTarget2D[PSSMHelpers._iNumSplits];
            SurfaceFormat renderformat  = GetBestSurfaceFormat();
            for (int i = 0; i < PSSMHelpers._iNumSplits; i++)
            {
                m_ShadowTextureRT[i] = new RenderTarget2D(GraphicDevice.Direct3DDevice, BrainRoot.EngineSettings.ShadowMapSize,
                                                            BrainRoot.EngineSettings.ShadowMapSize, 1, renderformat);
            }

            //Set the depth stencil
            m_DepthBuffer = new DepthStencilBuffer(GraphicDevice.Direct3DDevice, BrainRoot.EngineSettings.ShadowMapSize,
                                    BrainRoot.EngineSettings.ShadowMapSize, DepthFormat.Depth24Stencil8);


           

            //Rendering stuff
            m_Viewport.Height = BrainRoot.EngineSettings.ShadowMapSize;
            m_Viewport.Width = BrainRoot.EngineSettings.ShadowMapSize;
            m_Viewport.MinDepth = 0.0f;
            m_Viewport.MaxDepth = 1.0f;
            m_Viewport.X = 0;
            m_Viewport.Y = 0;

            //Make the screen space shadow rt
            MakeScreenSpaceRT();



            //Gaussian blur
            m_GaussianBlur = new BrainGaussianBlur(GraphicDevice.PresentParameters.BackBufferWidth / 2, GraphicDevice.PresentParameters.BackBufferHeight / 2,SurfaceFormat.Color);
            // Spread of the Gaussian blur kernel.
            m_GaussianBlur.Theta = 1.2f;
        }


        /// <summary>
        /// Return the best surface format for the shadow textures
        /// </summary>
        /// <returns></returns>
        private static SurfaceFormat GetBestSurfaceFormat()
        {
            // The 16-bit quality settings try half precision first and fall back to a full 32-bit
            // float target if it is not available. Every other setting goes straight to the 32-bit
            // check.
            if (BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit16 || BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit16Soft)
            {

                if (GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.None, QueryUsages.None, ResourceType.RenderTarget, SurfaceFormat.HalfSingle))
                {
                    return SurfaceFormat.HalfSingle;
                }
            }

            //fall through
            if (GraphicsAdapter.DefaultAdapter.CheckDeviceFormat(DeviceType.Hardware, GraphicsAdapter.DefaultAdapter.CurrentDisplayMode.Format, TextureUsage.None, QueryUsages.None, ResourceType.RenderTarget, SurfaceFormat.Single))
            {
                return SurfaceFormat.Single;
            }
            // The cast of -1 means that no usable format was found. IsSupported checks for exactly
            // this value, so any change here must also be made there.
            return (SurfaceFormat)(-1); ;

        }

        /// <summary>
        /// returns true if you can make soft shadows
        /// </summary>
        /// <returns></returns>
        public static bool IsSupported()
        {
            GraphicsDeviceCapabilities graphicsDevice = GraphicDevice.Direct3DDevice.GraphicsDeviceCapabilities;
            //Check that the pixel shader profile is high enough
            if (graphicsDevice.MaxPixelShaderProfile < ShaderProfile.PS_3_0)
            {
                return false;
            }

            //Check that we can render to single channel floating point textures
            if (GetBestSurfaceFormat() == (SurfaceFormat)(-1))
            {
                return false;
            }


            return true;
        }


        /// <summary>
        /// Make the screenspace shadows RT
        /// </summary>
        private void MakeScreenSpaceRT()
        {

            //Create a render target the size of the screen
            m_ScreenSpaceShadowsRT = new RenderTarget2D(GraphicDevice.Direct3DDevice,
                                                        GraphicDevice.PresentParameters.BackBufferWidth,
                                                        GraphicDevice.PresentParameters.BackBufferHeight, 1, SurfaceFormat.Color,
                                                        GraphicDevice.PresentParameters.MultiSampleType, GraphicDevice.PresentParameters.MultiSampleQuality);
        }

        public void OnDeviceResolutionChanged()
        {
            // Objects are remade only if they already exist. After Dispose, they stay null when
            // the resolution changes.
            if (m_ScreenSpaceShadowsRT != null)
            {
                m_ScreenSpaceShadowsRT.Dispose();
                MakeScreenSpaceRT();
            }
            if (m_GaussianBlur != null)
            {
                // Uses the same half-size dimensions as at creation.
                m_GaussianBlur.RemakeRTs(GraphicDevice.PresentParameters.BackBufferWidth / 2, GraphicDevice.PresentParameters.BackBufferHeight / 2, SurfaceFormat.Color);
        }
        }


        #endregion

        /// <summary>
        /// Dispose Method
        /// </summary>
        public void Dispose()
        {

            //Get read of depth buffer
            if (m_DepthBuffer != null)
            {
                // Each field is set to null after disposal, so a second call to Dispose skips it.
                m_DepthBuffer.Dispose();
                m_DepthBuffer = null;
            }

            //Get Rid Of the SS shadowsRT
            if (m_ScreenSpaceShadowsRT != null)
            {
                m_ScreenSpaceShadowsRT.Dispose();
                m_ScreenSpaceShadowsRT = null;
            }

            //Get rid of the gaussian blur
            if (m_GaussianBlur != null)
            {
                m_GaussianBlur.Dispose();
                m_GaussianBlur = null;
            }

            //Get rid of tihs shadow maps
            if (m_ShadowTextureRT != null)
            {
                // Assumes every element is non-null. The array is filled in the constructor and
                // only cleared here.
                for (int i = 0; i < m_ShadowTextureRT.Length; i++)
                {
                    m_ShadowTextureRT[i].Dispose();
                    m_ShadowTextureRT[i] = null;
                }
                m_ShadowTextureRT = null;
            }

            //Get rid of the screenspace sprite batch
            if (m_ScreenSpaceBatch != null)
            {
                m_ScreenSpaceBatch.Dispose();
                m_ScreenSpaceBatch = null;
            }

            


        }

        /// <summary>
        /// Update
        /// </summary>
        /// <param name="time"></param>
        public void Update(BrainTime time)
        {
           
        }

        #region Camera
        /// <summary>
        /// Optimizes the light position for using it in PSSM. This is because the original light position is too
        /// far away for PSSM to work properly
        /// 
        /// </summary>
        /// <param name="camera_position"></param>
        /// <param name="camera_target"></param>
        /// <param name="shadowlight_position"></param>
        /// <returns></returns>
        Vector3 CalculateOptimizedLightPosition(ref Vector3 camera_position, ref Vector3 camera_target, ref Vector3 shadowlight_position)
        {
            // Moves the light onto a line through the camera target, at 1.2 times the
            // camera-to-target distance. For example, a camera 10 units from its target gives a
            // light 12 units from that target.
            Vector3 cameraToLightSourceVector = camera_position - shadowlight_position;  //vector between camer eye and light source
            Vector3 cameraTargetPosition = camera_target;   //Get the camera target (which is the look at point)
            Vector3 normalised_lightvector = Vector3.Normalize(cameraToLightSourceVector - cameraTargetPosition);   //normalilsed version of the light vector
            float newLightDistance = Vector3.Distance(camera_position, camera_target) * 1.2f;   //the dsitance nb the light optimized place is
            Vector3 optimisedLightPosition = cameraTargetPosition + normalised_lightvector * newLightDistance;  //Where the optimized light position is
            return optimisedLightPosition; 
        }

        #endregion

        /// <summary>
        /// Gets the shadow light frustum, but doesnt actually draw the shadows. This is used for calculating how much needs drawing
        /// </summary>
        /// <param name="cameraposition"></param>
        /// <param name="cameratarget"></param>
        /// <param name="near"></param>
        /// <param name="far"></param>
        /// <param name="fov"></param>
        /// <param name="shadowposition"></param>
        /// <param name="maxaabb"></param>
        /// <param name="minaabb"></param>
        /// <param name="scenecorners"></param>
        /// <returns></returns>
        public BrainFrustum GetLightFrustum(Vector3 cameraposition, Vector3 cameratarget, float near, float far,
            float fov, Vector3 shadowposition,
            Vector3 maxaabb, Vector3 minaabb, Vector3[] scenecorners)
        {
            // This method uses its own helper and corner array, so calling it does not change the
            // per-split state in m_PSSMHelpers that the draw methods rely on.
            mPSSMUpdateHelper._vCameraSource = cameraposition;
            mPSSMUpdateHelper._vCameraTarget = cameratarget;

            mPSSMUpdateHelper._fCameraNear = near;
            mPSSMUpdateHelper._fCameraFar = far;
            mPSSMUpdateHelper._fCameraFOV = fov;

            mPSSMUpdateHelper._vLightTarget = cameratarget;
            mPSSMUpdateHelper._vLightSource = CalculateOptimizedLightPosition(ref cameraposition, ref cameratarget, ref shadowposition);

            // The aspect ratio comes from the back buffer, so it must match the camera used for
            // the scene.
            float aspect = ((float)GraphicDevice.PresentParameters.BackBufferWidth / (float)(GraphicDevice.PresentParameters.BackBufferHeight));

            //gets best camera plane values
            mPSSMUpdateHelper.AdjustCameraPlanes(maxaabb, minaabb, scenecorners);

            //Calcualte split distances
            mPSSMUpdateHelper.CalculateSplitDistances(0);

            //Work out the frustum corners
            mPSSMUpdateHelper.CalculateFrustumCorners(mPSSMUpdateHelper._vCameraSource,
                   mPSSMUpdateHelper._vCameraTarget, mPSSMUpdateHelper._vCameraUpVector,
                     mPSSMUpdateHelper._pSplitDistances[0], mPSSMUpdateHelper._pSplitDistances[mPSSMUpdateHelper._pSplitDistances.Length-1],
                     mPSSMUpdateHelper._fCameraFOV, aspect, 1.0f, ref mFrustumCornersUpdateFn);

            //Calculate Light view and projection
            mPSSMUpdateHelper.CalculateLightForFrustum(mFrustumCornersUpdateFn);
            Matrix temp;
            // Light view times light projection gives the matrix used to build the culling
            // frustum.
            Matrix.Multiply(ref mPSSMUpdateHelper._mLightView, ref mPSSMUpdateHelper._mLightProj, out temp);
            mLightFrustum.SetMatrix(ref temp);
            return mLightFrustum;

        }


        /// <summary>
        /// Render the shadow map of each split, and the screenspace shadows if used
        /// </summary>
        public void CreateShadowMaps()
        {

            BrainRenderFrameConstants renderconstants = GraphicDevice.Renderer.RenderBuffers.FrameConstants[GraphicDevice.Renderer.RenderBuffers.DrawingBufferIndex];

            //Reset stats Variables
            m_ShadowReceiversRendered = 0;
            m_ShadowCastersRendered = 0;


            //Set camera stuff
            m_PSSMHelpers._vCameraSource = renderconstants.CameraPosition;
            m_PSSMHelpers._vCameraTarget = renderconstants.CameraTarget;
            m_PSSMHelpers._fCameraNear = renderconstants.CameraNearClip;
            m_PSSMHelpers._fCameraFar = renderconstants.CameraFarClip;
            // The far field of view is used as the camera field of view when the splits are built.
            m_PSSMHelpers._fCameraFOV = renderconstants.CameraFarFOV;

            //Work out light source
            m_PSSMHelpers._vLightSource = renderconstants.CameraPosition - new Vector3(renderconstants.ShadowLightPosition.X, renderconstants.ShadowLightPosition.Y, renderconstants.ShadowLightPosition.Z);
            m_PSSMHelpers._vLightTarget = renderconstants.CameraTarget;

            //Calculate optimized Light Position
            mPSSMUpdateHelper._vLightSource = CalculateOptimizedLightPosition(ref renderconstants.CameraPosition,
                    ref renderconstants.CameraTarget, ref renderconstants.ShadowLightPosition);

            //Calculate aspect ratio
            float aspect = ((float)GraphicDevice.PresentParameters.BackBufferWidth / (float)(GraphicDevice.PresentParameters.BackBufferHeight));

            //gets best camera plane values
            m_PSSMHelpers.AdjustCameraPlanes(renderconstants.RenderedSceneBoundingBox.Max, renderconstants.RenderedSceneBoundingBox.Min, renderconstants.SceneAABBCorners);

            //Calcualte split distances
            m_PSSMHelpers.CalculateSplitDistances(0);



            //Render on BackbufferRT *Values for the shadow texture1 and texture2 RT2 (1280x1*Depends of the shadow Type)

            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            // The casters are drawn with the same cull mode that the receiver pass sets again in
            // DrawShadows.
            GraphicDevice.Direct3DDevice.RenderState.CullMode = CullMode.CullClockwiseFace;

            // The shadow maps are ShadowMapSize square, so they need a depth buffer of the same
            // size rather than the back buffer's. It is restored straight after the loop.
            GraphicDevice.Direct3DDevice.DepthStencilBuffer = m_DepthBuffer;
            //For every render target, setup the shadow for that split
            for (int i = 0; i < PSSMHelpers._iNumSplits; i++)
            {
                //Store the view and proj for the split in two arrays, so we can use them later for reciving shadows
                view_matrix_per_rt[i] = Matrix.Identity;

                proj_matrix_per_rt[i] = Matrix.Identity;

                //get the minimum and maximum distances for this frustum split
                float mindist = m_PSSMHelpers._pSplitDistances[i];
                // Uses i + 1, so the loop over two splits reads distances 0 to 2.
                float maxdist = m_PSSMHelpers._pSplitDistances[i + 1];

                //Set the minimum and maximum depths for this render target's viewport.
                m_Viewport.MinDepth = (i * 0.5f);
                m_Viewport.MaxDepth = ((i + 1.0f) * 0.5f);

                //Set the viewport so that things are rendered in the correct place
                GraphicDevice.Direct3DDevice.Viewport = m_Viewport;

                  //Work out the frustum corners
                m_PSSMHelpers.CalculateFrustumCorners(m_PSSMHelpers._vCameraSource,
                       m_PSSMHelpers._vCameraTarget, m_PSSMHelpers._vCameraUpVector,
                        mindist,maxdist,
                         m_PSSMHelpers._fCameraFOV, aspect, 1.0f, ref mFrustumCorners);
                //Calculate Light view and projection
                m_PSSMHelpers.CalculateLightForFrustum(mFrustumCorners);

                //Set shadow Rendertarget to render to
                GraphicDevice.Direct3DDevice.SetRenderTarget(0, m_ShadowTextureRT[i]);

                //Clear all buffers
                GraphicDevice.Direct3DDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.White, 1.0f, 0);

                //Render to it
                mLightWorldViewProjectionParam.SetValue(m_PSSMHelpers._mLightView * m_PSSMHelpers._mLightProj);


                //Get the light frustum for the cull calculations
                Matrix LightViewProj;
                // The casters are culled against this split's light frustum, so only objects
                // inside it are drawn into the map.
                Matrix.Multiply(ref m_PSSMHelpers._mLightView, ref m_PSSMHelpers._mLightProj, out LightViewProj);
                mFrustums[i].SetMatrix(ref LightViewProj);



                //Actually Draw The shadow Casters
                GraphicDevice.Renderer.RenderBuffers.RenderShadowCasters(mShadowCasterEffect, mFrustums[i],
                    mShadowCastGeometryTechnique, mShadowCastSkinTechnique, mShadowCastWorldMatrixParam,
                    mShadowCastSkinnedMatricesVS20Param);


                // The light matrices are stored only after the casters for this split are drawn.
                // Receivers later project with exactly the matrices that filled this split's map.
                view_matrix_per_rt[i] = m_PSSMHelpers._mLightView;

                proj_matrix_per_rt[i] = m_PSSMHelpers._mLightProj;


            }

            //RestoreDepthStencilBuffer
            GraphicDevice.RestoreDepthStencilBuffer();

            //Reset viewport
            GraphicDevice.SetDefaultViewport();

            //Handle screenspace shadows
            if (UseScreenSpaceShadows)
            {
                //Set the screenspace shadow RT
                GraphicDevice.Direct3DDevice.SetRenderTarget(0, m_ScreenSpaceShadowsRT);
                // The screen-space layer starts white, which the multiplicative blend leaves
                // unchanged, and then the receivers are drawn into it and blurred.
                GraphicDevice.Direct3DDevice.Clear(ClearOptions.Target | ClearOptions.Stencil | ClearOptions.DepthBuffer, Color.White, 1.0f, 1);

                GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;

                //Render the screenspace shadows
                DrawShadowReceivers();

                //Blur the texture
                m_GaussianBlur.Blur(m_ScreenSpaceShadowsRT);

            }
            else
            {
                //Reset rendertargets
                GraphicDevice.Direct3DDevice.SetRenderTarget(0, null);
            }
        }


        /// <summary>
        /// Draw the screenspace shadows map
        /// </summary>
        public void DrawShadows()
        {
            //used as it gives quicker access
            BrainRenderFrameConstants renderconstants = GraphicDevice.Renderer.RenderBuffers.FrameConstants[GraphicDevice.Renderer.RenderBuffers.DrawingBufferIndex];

            //Calcualte aspect ratio
            float aspect = ((float)GraphicDevice.PresentParameters.BackBufferWidth / (float)(GraphicDevice.PresentParameters.BackBufferHeight));

            //get view and projection matrix for that view camera
            m_PSSMHelpers.CalculateViewProj(out m_PSSMHelpers._mCameraView, out m_PSSMHelpers._mCameraProj, 
                                            m_PSSMHelpers._vCameraSource, m_PSSMHelpers._vCameraTarget, m_PSSMHelpers._vCameraUpVector,
                                            m_PSSMHelpers._fCameraFOV, renderconstants.CameraNearClip, renderconstants.CameraFarClip, aspect);

            //Setup Shadow receiver render
            GraphicDevice.Direct3DDevice.RenderState.CullMode = CullMode.CullClockwiseFace;

            // Screen-space mode lays the blurred layer, already drawn in CreateShadowMaps, over
            // the whole screen. Otherwise the receivers are drawn directly with blending.
            if (UseScreenSpaceShadows)
            {
                //Do a quick sprite batch on the screen space shadow map
                m_ScreenSpaceBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.None);
                // These are set after Begin because Begin applies its own alpha-blend states. In
                // Immediate mode the sprite is drawn at once, so these values are in effect when
                // it is drawn. Zero and SourceColor give dest = dest * src: white leaves the
                // scene unchanged and darker texels darken it.
                GraphicDevice.Direct3DDevice.RenderState.SourceBlend = Blend.Zero;
                GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = Blend.SourceColor;

           


                m_ScreenSpaceBatch.Draw(m_GaussianBlur.BluredTexture, new Rectangle(0, 0, m_ScreenSpaceShadowsRT.Width, m_ScreenSpaceShadowsRT.Height), Color.White);
                m_ScreenSpaceBatch.End();

                // SaveStateMode.None means the batch does not restore device states for us, so
                // they are reset here.
                GraphicDevice.ResetSpriteBatchStates();

            }
            else
            {
          
                GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = true;
                // This is multiplicative blending, the same as on the screen-space path. The
                // receivers darken whatever was already drawn instead of replacing it.
                GraphicDevice.Direct3DDevice.RenderState.SourceBlend = Blend.Zero;
                GraphicDevice.Direct3DDevice.RenderState.DestinationBlend = Blend.SourceColor;
                
                //Draw the shadow receivers
                DrawShadowReceivers();
            }


            //Restore Alpha Blend enable
            GraphicDevice.Direct3DDevice.RenderState.AlphaTestEnable = false;
            // Blending is turned off again so that the passes after this one are not multiplied
            // into the scene.
            GraphicDevice.Direct3DDevice.RenderState.AlphaBlendEnable = false;
           



        }

        /// <summary>
        /// Draw the shadow reveivers
        /// </summary>
        private void DrawShadowReceivers()
        {


            //Set correct shader type
            SetShadowReceiveShader();


            //used as it gives quicker access
            BrainRenderFrameConstants renderconstants = GraphicDevice.Renderer.RenderBuffers.FrameConstants[GraphicDevice.Renderer.RenderBuffers.DrawingBufferIndex];


            // Reads split distances 0 to 2, so the helper must hold at least three entries: near,
            // the boundary between the splits, and far.
            mSplitDistancesParam.SetValue((new Vector4(m_PSSMHelpers._pSplitDistances[0], m_PSSMHelpers._pSplitDistances[1], m_PSSMHelpers._pSplitDistances[2], 0)));
            mShadowIntensityParam.SetValue(renderconstants.ShadowIntensity);
            mShadowMapSizeParam.SetValue(BrainRoot.EngineSettings.ShadowMapSize);
            mShadowSceneViewProjectionParam.SetValue(GraphicDevice.Renderer.RenderBuffers.FrameConstants[GraphicDevice.Renderer.RenderBuffers.DrawingBufferIndex].ViewProjection);

            // These use the view and projection saved during CreateShadowMaps. CreateShadowMaps
            // must therefore run first in the frame, or the matrices will be identity or left over
            // from the previous frame.
            mShadowMatrixRT0Param.SetValue(view_matrix_per_rt[0] * proj_matrix_per_rt[0] * biasMatrix);
            mShadowMatrixRT1Param.SetValue(view_matrix_per_rt[1] * proj_matrix_per_rt[1] * biasMatrix);

            mshadowMapTexture0Param.SetValue(m_ShadowTextureRT[0].GetTexture());
            mshadowMapTexture1Param.SetValue(m_ShadowTextureRT[1].GetTexture());

            mFarClipPlaneParam.SetValue(m_PSSMHelpers._pSplitDistances[m_PSSMHelpers._pSplitDistances.Length - 1]);
            //RENDER STUFF

            //Actually draw shadow recivers
            GraphicDevice.Renderer.RenderBuffers.RenderShadowReceivers(mShadowReceiverEffect, mDiffuseTextureParam,
                                    mGeometryTechnique, mSkinTechnique, mShadowReceiveWorldMatrixParam, mShadowReceiveSkinnedMatricesVS20Param);
        }


        /// <summary>
        /// Work ou which shadow reveiver shader should be used
        /// </summary>
        private void SetShadowReceiveShader()
        {

            // The effect parameters are looked up again only when the chosen shader changes.
            // Changing UseScreenSpaceShadows therefore takes effect on the next receiver draw,
            // without rebuilding anything else.
            BrainEffect old = mShadowReceiverEffect;
            if (UseScreenSpaceShadows)
            {
                mShadowReceiverEffect = GraphicDevice.ShaderManager.GetShader(ShaderList.ShadowMapsPSSMScene2SplitsSoft);
                
            }
            else
            {
                mShadowReceiverEffect = GraphicDevice.ShaderManager.GetShader(ShaderList.ShadowMapsPSSMScene2Splits);
         
            }

                if (old != mShadowReceiverEffect)
                {
                    mShadowReceiveWorldMatrixParam = mShadowReceiverEffect.Parameters["WorldMatrix"];
                    mShadowReceiveSkinnedMatricesVS20Param = mShadowReceiverEffect.Parameters["skinnedMatricesVS20"];
                    mSkinTechnique = mShadowReceiverEffect.Techniques["RenderShadowMapSkin"];
                    mGeometryTechnique = mShadowReceiverEffect.Techniques["RenderShadowMap"];
                    mDiffuseTextureParam = mShadowReceiverEffect.Parameters["DiffuseTexture"];
                  
                    mSplitDistancesParam = mShadowReceiverEffect.Parameters["SplitDistances"];
                    mShadowMatrixRT2Param = mShadowReceiverEffect.Parameters["ShadowMatrixRT2"];
                 
                    mshadowMapTexture2Param = mShadowReceiverEffect.Parameters["shadowMapTexture2"];
                    
                    mShadowIntensityParam = mShadowReceiverEffect.Parameters["ShadowIntensity"];
                    mShadowMapSizeParam = mShadowReceiverEffect.Parameters["ShadowMapSize"];
                    mShadowSceneViewProjectionParam = mShadowReceiverEffect.Parameters["ShadowSceneViewProjection"];
                    mShadowMatrixRT0Param = mShadowReceiverEffect.Parameters["ShadowMatrixRT0"];
                    mShadowMatrixRT1Param = mShadowReceiverEffect.Parameters["ShadowMatrixRT1"];
                    mshadowMapTexture0Param = mShadowReceiverEffect.Parameters["shadowMapTexture0"];
                    mshadowMapTexture1Param = mShadowReceiverEffect.Parameters["shadowMapTexture1"];
                    mFarClipPlaneParam = mShadowReceiverEffect.Parameters["FarClipPlane"];
                }
      

        }


        #region PublicVariables
        public RenderTarget2D[] ShadowTextureRT
        {
            get { return m_ShadowTextureRT; }
        }

        public bool UseScreenSpaceShadows
        {
            get { return m_UseScreenSpaceShadows; }
            set { m_UseScreenSpaceShadows = value; }
        }
        #endregion

        #region PrivateVariables

        //PSSM Helpers
        PSSMHelpers m_PSSMHelpers;
        PSSMHelpers mPSSMUpdateHelper = new PSSMHelpers();
        //Matrix for the view and projection of each split. This is needed so that the receiver shader can access it without recalculating it
        Matrix[] view_matrix_per_rt = new Matrix[3];
        Matrix[] proj_matrix_per_rt = new Matrix[3];

        //Render textures
        RenderTarget2D[] m_ShadowTextureRT;
        DepthStencilBuffer m_DepthBuffer;

        //Viewport for shadow maps
        Viewport m_Viewport;

        //Count stats
        int m_ShadowCastersRendered;
        int m_ShadowReceiversRendered;


        //Gaussian blur
        BrainGaussianBlur m_GaussianBlur;

        //Screenspace shadows stuff
        private bool m_UseScreenSpaceShadows = true;
        public RenderTarget2D m_ScreenSpaceShadowsRT;
        SpriteBatch m_ScreenSpaceBatch;

        //Shadow reciver effect and paramters
        BrainEffect mShadowReceiverEffect;

        //Shadow caster effect and parameters
        BrainEffect mShadowCasterEffect;
        EffectParameter mLightWorldViewProjectionParam;


        //Some effect parameters are used more than others and so have their own variables
        EffectParameter mSplitDistancesParam;
        EffectParameter mShadowMatrixRT2Param, mshadowMapTexture2Param;
        EffectParameter mShadowIntensityParam, mShadowMapSizeParam;
        EffectParameter mShadowSceneViewProjectionParam;
        EffectParameter mShadowMatrixRT0Param, mShadowMatrixRT1Param;
        EffectParameter mshadowMapTexture0Param, mshadowMapTexture1Param;
        EffectParameter mFarClipPlaneParam;

        //Effect Parameters
        EffectParameter mDiffuseTextureParam;

        //Technique
        EffectTechnique mGeometryTechnique;
        EffectTechnique mSkinTechnique;
        EffectTechnique mShadowCastGeometryTechnique;
        EffectTechnique mShadowCastSkinTechnique;

        //shadow caster
        EffectParameter mShadowCastWorldMatrixParam;
        EffectParameter mShadowCastSkinnedMatricesVS20Param;

        //shadow rec
        EffectParameter mShadowReceiveWorldMatrixParam;
        EffectParameter mShadowReceiveSkinnedMatricesVS20Param;

        //Boias for texture coords
        Matrix biasMatrix;

        //Frustum corners
        Vector3[] mFrustumCorners = new Vector3[8];
        Vector3[] mFrustumCornersUpdateFn = new Vector3[8];

        //Frustrums
        BrainFrustum[] mFrustums = new BrainFrustum[3];
        BrainFrustum mLightFrustum = new BrainFrustum(Matrix.Identity);

        #endregion


        #region StatisticsVaraibles
        static int counter1 = 0; //not used for anything now
     
        #endregion



    }
}
