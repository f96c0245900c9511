/*
 * Holds per-frame scene values (camera, world bounds, fog, shared omni lights) and pushes them
 * into shader parameters. The constructor looks up each parameter once by name on the default
 * shader, so GraphicDevice.ShaderManager must be ready before construction. SetConstants then
 * writes the current field values into those stored handles. Callers set the public fields and
 * then call SetConstants.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.BrainGraphics.Rendering
{
    public class BrainRenderFrameConstants
    {
        #region Other Variables

        public Vector3 CameraPosition = new Vector3(100, 100, 100);
        public BoundingBox RenderedSceneBoundingBox;
        public Vector3 ShadowLightPosition = new Vector3(100, 50, 234);
        public Texture2D Fogofwar;
        public float ShadowIntensity = 1;
        public float CameraFarFOV = 90;
        public float CameraFarClip = 100;
        public float CameraNearClip = 1;
        /// <summary>
        /// Eight entries, one per box corner; SetConstants does not send them to the shader.
        /// </summary>
        public Vector3[] SceneAABBCorners = new Vector3[8];
        /// <summary>
        /// The three shared-light arrays are parallel, with 16 entries each, and each is passed
        /// whole to its shader parameter.
        /// </summary>
        public Vector3[] SharedLightsPosition = new Vector3[16];
        public Vector4[] SharedLightsColor = new Vector4[16];
        public Vector2[] SharedLightsRange = new Vector2[16];

        public Vector3 Max;
        public Vector3 Min;
        public Color AmbientLighting;
        public Color HeightfogColor;
        public Matrix ViewProjection;
        public Matrix View;
        public Vector3 CameraTarget;

        public bool D3DFogEnabled = false;
        public Color D3DFogColor;
        public float D3DFogBegin;
        public float D3DFogEnd;

        private EffectParameter mHeightFogColorParam;
        private EffectParameter mSceneAmbientLightingParam;

        private EffectParameter mWorldMinParam;
        private EffectParameter mWorldMaxParam;
        private EffectParameter mViewProjectionMatrixParam;
        private EffectParameter mViewMatrixParam;
        private EffectParameter mCameraPositionParam;
        private EffectParameter mFogParametersParam;
        private EffectParameter mFogOfWarTextureParam;
        
        private EffectParameter mOmniLightPositionSharedParam;
        private EffectParameter mOmniLightColorSharedParam;
        private EffectParameter mOmniLightRangeSharedParam;
        #endregion

        #region Public Functions
        public BrainRenderFrameConstants()
        {
            // Every parameter is looked up on the default shader, so each name used here must
            // exist in that effect.
            BrainEffect shader = GraphicDevice.ShaderManager.GetShader(ShaderList.Default);

            mHeightFogColorParam = shader.Parameters["HeightFogColor"];
            mSceneAmbientLightingParam = shader.Parameters["SceneAmbientLighting"];
            mWorldMinParam = shader.Parameters["WorldMin"];
            mWorldMaxParam = shader.Parameters["WorldMax"];
            mViewProjectionMatrixParam = shader.Parameters["ViewProjectionMatrix"];
            mViewMatrixParam = shader.Parameters["ViewMatrix"];
            mCameraPositionParam = shader.Parameters["CameraPosition"];
            mFogParametersParam = shader.Parameters["FogParameters"];
            mFogOfWarTextureParam = shader.Parameters["FogOfWarTexture"];

            mOmniLightPositionSharedParam = shader.Parameters["OmniLightPositionShared"];
            mOmniLightColorSharedParam = shader.Parameters["OmniLightColorShared"];
            mOmniLightRangeSharedParam = shader.Parameters["OmniLightRangeShared"];
        }

        public void SetConstants()
        {
            // ToVector3 drops the alpha channel, so only RGB reaches the shader.
            mHeightFogColorParam.SetValue(HeightfogColor.ToVector3());
            mSceneAmbientLightingParam.SetValue(AmbientLighting.ToVector3());

            mWorldMinParam.SetValue(Min);
            mWorldMaxParam.SetValue(Max);
            mViewProjectionMatrixParam.SetValue(ViewProjection);
            mViewMatrixParam.SetValue(View);
            mCameraPositionParam.SetValue(CameraPosition);

            // Packs fog as begin, end, length and zero; a begin of 10 and an end of 50 give (10,
            // 50, 40, 0).
            mFogParametersParam.SetValue(new Vector4(D3DFogBegin, D3DFogEnd, 
                D3DFogEnd - D3DFogBegin, 0));

            // The texture is read from the renderer's fog-of-war target on every call, not from
            // the Fogofwar field.
            mFogOfWarTextureParam.SetValue(GraphicDevice.Renderer.FogOfWarTexture.RenderTexture);

            // The light arrays are public and can be set to null; if any one of them is null, none
            // of the three light parameters is written this call, so they keep their earlier
            // values.
            if (SharedLightsPosition != null && SharedLightsColor != null && SharedLightsRange != null)
            {
                mOmniLightPositionSharedParam.SetValue(SharedLightsPosition);
                mOmniLightColorSharedParam.SetValue(SharedLightsColor);
                mOmniLightRangeSharedParam.SetValue(SharedLightsRange);
            }
        }
        #endregion
    }
}
