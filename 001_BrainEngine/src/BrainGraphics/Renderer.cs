/*
 * Keeps the scene settings that game code writes each frame (camera, fog, lights, shadow light,
 * world bounds) and hands them to the render buffers in double-buffered form.
 * PrepareDataForNextFrame swaps the drawing and updating indices of mRenderBuffers and copies
 * these fields into the FrameConstants slot now marked for updating. It then empties the pools and
 * has mDataBuffers refill them. DrawFrame runs the passes through mRenderBuffers and the optional
 * effects. The constructor fills the static object pools and creates shadow, bloom and motion blur
 * objects only when BrainRoot.EngineSettings asks for them, so those members may stay null.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Threading;
namespace BrainEngine.BrainGraphics
{
    public class Renderer
    {
        #region Variables
        /// <summary>
        /// Owns the FrameConstants array and the render pools; its DrawingBufferIndex and
        /// UpdatingBufferIndex are swapped once per PrepareDataForNextFrame call.
        /// </summary>
        private BrainRenderBufferManager mRenderBuffers;
        /// <summary>
        /// Source of the frame's render items; FillBuffers copies them into mRenderBuffers after
        /// the pools are emptied.
        /// </summary>
        private BrainRenderDataManager mDataBuffers;
        internal BrainRenderBufferManager RenderBuffers
        {
            get { return mRenderBuffers; }
        }
        public BrainRenderDataManager DataBuffers
        {
            get { return mDataBuffers; }
        }
        
        /// <summary>
        /// Stays null when shadows are set to None or PSSM shadow maps are not supported; Update
        /// and DrawFrame check for null before each use.
        /// </summary>
        private ShadowMapEnginePSSM m_ShadowMapEngine;
        public ShadowMapEnginePSSM ShadowMapEngine
        {
            get { return m_ShadowMapEngine; }
            set { m_ShadowMapEngine = value; }
        }

        private bool m_RenderingEnabled;
        public bool RenderingEnabled
        {
            get { return m_RenderingEnabled; }
            set { m_RenderingEnabled = value; }
        }
        

        /// <summary>
        /// Created only when EngineSettings.MotionBlur is true; otherwise null and skipped by
        /// DrawFrame.
        /// </summary>
        private MotionBlurScreenSpace m_MotionBlurScreenSpace;
        public MotionBlurScreenSpace MotionBlurScreenSpace
        {
            get { return m_MotionBlurScreenSpace; }
        }
        public MinMaxVar<float> HeightFog;
        //These are for sending lights to the pixel shader.
        public List<BrainSceneObjectPointLight> SceneLights;
        #region World Variables
        /// <summary>
        /// Copied each frame into the Min and Max of the frame constants.
        /// </summary>
        public Vector3 WorldMin = new Vector3(32, 32, 32);
        public Vector3 WorldMax = new Vector3(32, 32, 32);
        public Color HeightFogColor = new Color(245, 209, 111);
        public Color AmbientLighting = new Color(0, 0, 0);
        public Texture2D AmbientTexture;
        #endregion

        /// <summary>
        /// Created only for LowDynamicRange lighting; DrawFrame checks both that setting and null
        /// before drawing bloom.
        /// </summary>
        private BrainEngine.BrainGraphics.LDR.BloomComponent m_LDRLighting;
        public BrainEngine.BrainGraphics.LDR.BloomComponent LDRLighting
        {
            get { return m_LDRLighting; }
            set { m_LDRLighting = value; }
        }
        /// <summary>
        /// Created by the constructor in every case, so DrawFrame calls PrepareForRender on it
        /// without a null check.
        /// </summary>
        private FogOfWarTexture m_FogOfWarTexture;
        public FogOfWarTexture FogOfWarTexture
        {
            get { return m_FogOfWarTexture; }
        }

        /// <summary>
        /// These D3D fog values and the camera values below are copied unchanged into the updating
        /// FrameConstants slot by PrepareDataForNextFrame.
        /// </summary>
        public bool D3DFogEnabled = true;
        public Color D3DFogColor = Color.White;
        public float D3DFogBegin = 10;
        public float D3DFogEnd = 20;
        public float CameraFov = 45;
        #region Camera Variables
        public Vector3 CameraPosition = new Vector3(10, 10, 10);
        //This is the thing that creates the popping of the mesh at the distance.
        public float CameraFarClip = 100;
        public float CameraNearClip = 1;
        #endregion
        #region Shadow Variables
        public Vector3 ShadowLightPosition = new Vector3(20, 20, -20);
        public float ShadowIntensity = .5f;
        public BrainFrustum CameraFrustum;
        public BoundingBox RenderedSceneBoundingBox = new BoundingBox(new Vector3(-100, -100, -100), new Vector3(100, 100, 100));
        /// <summary>
        /// PrepareDataForNextFrame copies exactly eight entries from this array, so a replacement
        /// array needs at least eight corners or the copy throws.
        /// </summary>
        public Vector3[] SceneAABBCorners = new Vector3[8];
        #endregion
        #region Game Variables
        /// <summary>
        /// Returns GraphicDevice.BlackTexture on every read.
        /// </summary>
        public Texture2D ParticleFramebufferTexture
        {
            get { return GraphicDevice.BlackTexture; }
        }



        private Thread mRenderThread;
        #endregion

        private volatile bool m_RenderCalledOnce;
        private SpriteBatch mSpriteBatch;
        #endregion
        private object MulithreadLock = new object();
        public Vector3 CameraTarget;

        /// <summary>
        /// The object pools are filled anew to their capacity up front, so frames can draw from them
        /// without allocating.
        /// </summary>
        public Renderer()
        {
            m_RenderingEnabled = true;

            // Each pool list is cleared and then filled up to its Capacity, so afterwards Count
            // equals Capacity; CreateThreadSafeStringBuilders relies on that when it indexes up to
            // Capacity.
            for (int i = 0; i < BrainRenderGeometryMaterialGroup.Pool.Length; i++)
            {
                
                BrainRenderGeometryMaterialGroup.Pool[i].Clear();
                for (int j = 0; j < BrainRenderGeometryMaterialGroup.Pool[i].Capacity; j++)
                {
                    BrainRenderGeometryMaterialGroup.Pool[i].Add(new BrainRenderGeometryMaterialGroup());
                }
            }
            for (int i = 0; i < Brain2DRenderTree.Pool.Length; i++)
            {
                Brain2DRenderTree.Pool[i].Clear();
                for (int j = 0; j < Brain2DRenderTree.Pool[i].Capacity; j++)
                {
                    // The 2D pools hold Brain2DRawRenderData items, whose FinalText builders are
                    // assigned by CreateThreadSafeStringBuilders.
                    Brain2DRenderTree.Pool[i].Add(new Brain2DRawRenderData());
                }
            }
            for (int i = 0; i < BrainParticleRawRenderData.Pool.Length; i++)
            {
                BrainParticleRawRenderData.Pool[i].Clear();
                for (int j = 0; j < BrainParticleRawRenderData.Pool[i].Capacity; j++)
                {
                    BrainParticleRawRenderData.Pool[i].Add(new BrainParticleRawRenderData());
                }
            }
            BrainRenderGeometryItem.CreateOptimizations();
#region buid render data and buffers
            mDataBuffers = new BrainRenderDataManager();
            mRenderBuffers = new BrainRenderBufferManager();
#endregion
#region order dependent settings
            // Shadows need both a quality other than None and PSSM support; softshadows is true
            // only for Bit16Soft and Bit32Soft, and every other quality gives hard shadows.
            if (BrainRoot.EngineSettings.Shadows != ShadowQuality.None && 
                ShadowMapEnginePSSM.IsSupported() == true)
            {
                bool softshadows = false;
                if(BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit16Soft ||
                    BrainRoot.EngineSettings.Shadows == ShadowQuality.Bit32Soft)
                {
                    softshadows = true;
                }
                m_ShadowMapEngine = new ShadowMapEnginePSSM(softshadows);
            }
            if (BrainRoot.EngineSettings.EngineLightingType == 
                EngineLightingType.LowDynamicRange)
            {
                m_LDRLighting = new LDR.BloomComponent();  
            }
            if (BrainRoot.EngineSettings.MotionBlur == true)
            {
                m_MotionBlurScreenSpace = new MotionBlurScreenSpace();
            }
            m_FogOfWarTexture = new FogOfWarTexture();
            // Reads GraphicDevice.Direct3DDevice here and below, so the device must exist before a
            // Renderer is built.
            mSpriteBatch = new SpriteBatch(GraphicDevice.Direct3DDevice);
#endregion



            GraphicDevice.Direct3DDevice.DeviceReset += new
                EventHandler(Direct3DDevice_DeviceReset);

        }
        /// <summary>
        /// Gives every pooled 2D item its own StringBuilder of capacity 1000. It indexes each pool
        /// up to its Capacity, so it must run after the constructor has filled the pools, and
        /// running it again replaces the builders already set.
        /// </summary>
        public void CreateThreadSafeStringBuilders()
        {
            for (int i = 0; i < Brain2DRenderTree.Pool.Length; i++)
            {
                for (int j = 0; j < Brain2DRenderTree.Pool[i].Capacity; j++)
                {
                    Brain2DRenderTree.Pool[i][j].FinalText = new System.Text.StringBuilder(1000);
                }
            }
        }
        void Direct3DDevice_DeviceReset(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Only the shadow engine is advanced with the frame time; without a shadow engine this
        /// does nothing.
        /// </summary>
        public void Update(BrainTime time)
        {
            if (m_ShadowMapEngine != null)
            {
                m_ShadowMapEngine.Update(time);
            }
            
        }

	    public void Begin()
	    {

	    }
	    /// <summary>
	    /// Publishes the current settings for the next frame: after the swap, the slot that was
	    /// being drawn becomes the one written here, and the pools are rebuilt from mDataBuffers.
	    /// </summary>
	    public void PrepareDataForNextFrame()
	    {
            // Worked example: with DrawingBufferIndex 0 and UpdatingBufferIndex 1, afterwards
            // drawing is 1 (the slot filled on the last call) and updating is 0, which the lines
            // below overwrite.
            int temp = mRenderBuffers.DrawingBufferIndex;
            //swap the buffer indexes
            mRenderBuffers.DrawingBufferIndex = mRenderBuffers.UpdatingBufferIndex;
            mRenderBuffers.UpdatingBufferIndex = temp;
            //Params
            // Lights
            if (SceneLights != null) {
                for (int i = 0; i < SceneLights.Count; i++) {
                    // A null light is skipped, so that slot keeps whatever this FrameConstants
                    // buffer held from its earlier use. SceneLights is indexed straight into the
                    // shared arrays, so its Count must fit their length.
                    if (SceneLights[i] != null) {
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsPosition[i] = SceneLights[i].Position;
                        // Colour bytes are scaled to 0..1 (R 255 gives 1.0, 128 gives about 0.502)
                        // and intensity goes in W; the range vector carries attenuation start in X
                        // and end in Y.
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsColor[i].X = SceneLights[i].Color.R / 255.0f;
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsColor[i].Y = SceneLights[i].Color.G / 255.0f;
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsColor[i].Z = SceneLights[i].Color.B / 255.0f;
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsColor[i].W = SceneLights[i].Intensity;
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsRange[i].X = SceneLights[i].Attenuation.Start;
                        mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SharedLightsRange[i].Y = SceneLights[i].Attenuation.End;
                    }
                }
            }
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].CameraFarFOV = CameraFov;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].CameraPosition = CameraPosition;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].CameraTarget = CameraTarget;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].CameraFarClip = CameraFarClip;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].CameraNearClip = CameraNearClip;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].ShadowLightPosition = ShadowLightPosition;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].ShadowIntensity = ShadowIntensity;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].RenderedSceneBoundingBox = RenderedSceneBoundingBox;
            for (int i = 0; i < 8; i++) {
                mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].SceneAABBCorners[i] = SceneAABBCorners[i];
            }
            // View and ViewProjection are read from GraphicDevice as they stand at this call, not
            // derived from CameraPosition and CameraTarget.
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].ViewProjection = GraphicDevice.ViewProjection;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].View = GraphicDevice.View;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].Min = WorldMin;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].Max = WorldMax;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].HeightfogColor = HeightFogColor;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].AmbientLighting = AmbientLighting;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].Fogofwar = null;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].D3DFogEnabled = D3DFogEnabled;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].D3DFogColor = D3DFogColor;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].D3DFogBegin = D3DFogBegin;
            mRenderBuffers.FrameConstants[mRenderBuffers.UpdatingBufferIndex].D3DFogEnd = D3DFogEnd;

            //clear out the buffers
            mRenderBuffers.EmptyPools();
            //now fit the new data into the empty buffers
            mDataBuffers.FillBuffers(mRenderBuffers);

	    }
	    
	    /// <summary>
	    /// Always clears the colour target; depth (to 1.0) and stencil (to 0) are cleared only when
	    /// depthbuffer is true.
	    /// </summary>
	    internal void ClearBackbuffer(bool depthbuffer)
	    {
            ClearOptions options = ClearOptions.Target;
            if (depthbuffer == true)
            {
                options |= ClearOptions.DepthBuffer;
                options |= ClearOptions.Stencil;

            }
            GraphicDevice.Direct3DDevice.Clear(options, GraphicDevice.BackBufferColor, 1.0f, 0);

	    }

        /// <summary>
        /// Pass order: shadow maps, full clear, fog of war, normal objects, shadow drawing, special
        /// objects, particles, then bloom and motion blur, with 2D drawn last so it lands over the
        /// post effects.
        /// </summary>
        public void DrawFrame()
        {
            GraphicDevice.ResetRenderingParams();
            if (m_ShadowMapEngine != null && BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
            {
                m_ShadowMapEngine.CreateShadowMaps();
            }
            // Reset again after shadow map creation, so the main passes start from the reset
            // parameters whatever CreateShadowMaps changed.
            GraphicDevice.ResetRenderingParams();
            
            // The same full clear that ClearBackbuffer(true) performs, done directly.
            GraphicDevice.Direct3DDevice.Clear(ClearOptions.Target | ClearOptions.DepthBuffer | ClearOptions.Stencil, GraphicDevice.BackBufferColor, 1.0f, 0);

            m_FogOfWarTexture.PrepareForRender();
            
            GraphicDevice.SetDefaultViewport();
            

            mRenderBuffers.BeginFrame();

            mRenderBuffers.RenderNormalObjects();

            // Shadows are drawn after the normal objects and before special objects and particles;
            // both shadow steps also require the setting to be other than None.
            if (m_ShadowMapEngine != null && BrainRoot.EngineSettings.Shadows != ShadowQuality.None)
            {
                m_ShadowMapEngine.DrawShadows();
            }
            
            mRenderBuffers.RenderSpecialObjects();

            mRenderBuffers.RenderParticles();



            if (BrainRoot.EngineSettings.EngineLightingType ==
                EngineLightingType.LowDynamicRange && m_LDRLighting != null)
            {
                m_LDRLighting.Draw();
            }
            if (m_MotionBlurScreenSpace != null)
            {
                m_MotionBlurScreenSpace.Render();
            }

            mRenderBuffers.Render2D();
        }
        public void DrawTextureToBackBuffer()
        {
            
        }
		
    }
  
}
