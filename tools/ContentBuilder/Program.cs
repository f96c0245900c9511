using System;
using System.Collections.Generic;
using System.IO;
using BrainEngine;
using BrainEngine.BrainGraphics;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;

namespace ContentBuilder
{
    /// <summary>
    /// Writes the launcher's content in its plainest working form: Content/ with the seven packs, made
    /// with BrainPacker from .xnb files written by the XNA stand-in's content writers, and the crash
    /// screen's loose font; and blank placeholders for the interface skins' loose textures, which load
    /// from interface/ beside Content/. Usage: ContentBuilder launcher_folder (002_GameLauncherXbox360).
    /// </summary>
    static class Program
    {
        static readonly string[] Packs = { "Shaders", "Effects", "Textures", "Creatures", "Models", "Fonts", "Maps" };

        // Parameters of every shader that draws the scene's geometry: the frame constants
        // (BrainRenderFrameConstants sets them on Default) and each geom's and material's own.
        static readonly string[] Scene = {
            "ViewProjectionMatrix", "ViewMatrix", "WorldMatrix", "GeomColor", "DiffuseTexture", "HeightFogColor",
            "SceneAmbientLighting", "WorldMin", "WorldMax", "CameraPosition", "FogParameters", "FogOfWarTexture",
            "OmniLightPositionShared", "OmniLightColorShared", "OmniLightRangeShared" };
        static readonly string[] Lights = { "OmniLightPositionSingle", "OmniLightColorSingle", "OmniLightRangeSingle", "POLightIndexer" };
        static readonly string[] Terrain = {
            "TerrainDiffuseTexture0", "TerrainDiffuseTexture1", "TerrainDiffuseTexture2", "TerrainDiffuseTexture3", "TerrainDiffuseAlphaLayer" };
        static readonly string[] TerrainNormals = { "TerrainNormalTexture0", "TerrainNormalTexture1", "TerrainNormalTexture2", "TerrainNormalTexture3" };
        static readonly string[] Particles = {
            "ViewProjectionMatrix", "WorldMatrix", "GeomColor", "DiffuseTexture", "ViewVectorUp", "ViewVectorRight",
            "ScreenAlignedParticles", "Intensity", "UVScrolling" };
        static readonly string[] ShadowReceivers = {
            "WorldMatrix", "skinnedMatricesVS20", "DiffuseTexture", "SplitDistances", "ShadowMatrixRT0", "ShadowMatrixRT1",
            "ShadowMatrixRT2", "shadowMapTexture0", "shadowMapTexture1", "shadowMapTexture2", "ShadowIntensity",
            "ShadowMapSize", "ShadowSceneViewProjection", "FarClipPlane" };

        static void Main(string[] args)
        {
            string output = Path.Combine(Path.GetFullPath(args[0]), "Content");
            string skins = Path.Combine(Path.GetFullPath(args[0]), "interface");
            string work = Path.Combine(Path.GetTempPath(), "ContentBuilder" + Environment.ProcessId) + Path.DirectorySeparatorChar;
            string content = Path.Combine(work, "Content");
            foreach (string pack in Packs) Directory.CreateDirectory(Path.Combine(content, pack));

            WriteShaders(Path.Combine(content, "Shaders"));
            WriteTexture(Path.Combine(content, "Textures", "White.xnb"), 255, 255, 255);
            WriteTexture(Path.Combine(content, "Textures", "default.xnb"), 255, 255, 255);
            WriteTexture(Path.Combine(content, "Textures", "black.xnb"), 0, 0, 0);
            Directory.CreateDirectory(Path.Combine(content, "Textures", "interface"));
            WriteTexture(Path.Combine(content, "Textures", "interface", "text_bg.xnb"), 0, 0, 0);
            // Every particle emitter's material, and the pieces of every ComboBox's drop list.
            Directory.CreateDirectory(Path.Combine(content, "Textures", "effects"));
            WriteTexture(Path.Combine(content, "Textures", "effects", "point.xnb"), 255, 255, 255);
            Directory.CreateDirectory(Path.Combine(content, "Textures", "interface", "combo_drop"));
            foreach (string name in new string[] { "top_left", "top_right", "bottom_left", "bottom_right", "top", "bottom", "left", "right" })
            {
                WriteTexture(Path.Combine(content, "Textures", "interface", "combo_drop", name + ".xnb"), 0, 0, 0);
            }
            WriteFont(Path.Combine(content, "Fonts", "Default.xnb"));
            // The start map: a scene with no groups (SceneReader: Int32 group count).
            Write(Path.Combine(content, "Maps", "start.xnb"), "BrainEngine.ContentReaders.SceneReader", w => w.Write(0));

            Directory.CreateDirectory(output);
            foreach (string pack in Packs)
            {
                new BrainPacker().Pack(work, Path.Combine(content, pack), Path.Combine(output, pack + ".bpa"), new string[] { ".xnb" });
            }
            WriteFont(Path.Combine(output, "ExceptionFont.xnb"));
            Directory.CreateDirectory(skins);
            foreach (string name in new string[] { "button_border", "button_high", "logo_normal", "logo_high", "logo_main" })
            {
                WriteTexture(Path.Combine(skins, name + ".xnb"), 0, 0, 0);
            }
            Directory.Delete(work, true);
        }

        static void Write(string file, string reader, Action<ContentWriter> body)
        {
            using (FileStream stream = File.Create(file)) ContentWriter.WriteXnb(stream, reader, body);
        }

        /// <summary>
        /// One stand-in effect per ShaderList name, with the parameters the engine binds on it (the
        /// Gaussian blur's sample arrays hold 15 elements) and its techniques, one pass each.
        /// </summary>
        static void WriteShaders(string folder)
        {
            for (int i = 1; i < (int)ShaderList.Count; i++)
            {
                List<KeyValuePair<string, int>> parameters = new List<KeyValuePair<string, int>>();
                foreach (string name in Parameters((ShaderList)i))
                {
                    parameters.Add(new KeyValuePair<string, int>(name, name.StartsWith("Sample") ? 15 : 0));
                }
                List<KeyValuePair<string, int>> techniques = new List<KeyValuePair<string, int>>();
                foreach (string name in i >= (int)ShaderList.ShadowMapsPSSM && i <= (int)ShaderList.ShadowMapsPSSMScene2SplitsSoft
                    ? new string[] { "RenderShadowMap", "RenderShadowMapSkin" } : new string[] { "Default" })
                {
                    techniques.Add(new KeyValuePair<string, int>(name, 1));
                }
                Write(Path.Combine(folder, ((ShaderList)i).ToString() + ".xnb"), EffectWriter.ReaderName,
                    w => EffectWriter.Write(w, parameters, techniques));
            }
        }

        /// <summary>
        /// The post-process, shadow and particle shaders' parameters; a geometry shader's name tells
        /// what it adds to the scene's: a highlight or hue colour, skinning, point lights (_A, _AB and
        /// Bloom shaders), terrain layers, normal and specular maps.
        /// </summary>
        static List<string> Parameters(ShaderList shader)
        {
            string name = shader.ToString();
            switch (shader)
            {
                case ShaderList.ParticleEffectBloom: return new List<string>(Particles);
                case ShaderList.HeatHazeEffect: return new List<string>(Particles) { "ParticleFrameBufferTexture" };
                case ShaderList.ShadowMapsPSSM: return new List<string> { "LightWorldViewProjection", "WorldMatrix", "skinnedMatricesVS20" };
                case ShaderList.ShadowMapsPSSMScene2Splits:
                case ShaderList.ShadowMapsPSSMScene2SplitsSoft: return new List<string>(ShadowReceivers);
                case ShaderList.GaussianBlur: return new List<string> { "SampleWeights", "SampleOffsets" };
                case ShaderList.BloomExtract: return new List<string> { "BloomThreshold" };
                case ShaderList.BloomCombine: return new List<string> { "BloomIntensity", "BaseIntensity", "BloomSaturation", "BaseSaturation", "BaseTexture" };
                case ShaderList.MotionBlur: return new List<string> { "BlurFactor", "BackBufferTexture0", "BackBufferTexture1" };
                case ShaderList.PPSkyBox:
                case ShaderList.TwoD:
                case ShaderList.Pixel2DFX: return new List<string>();
            }
            List<string> parameters = new List<string>(Scene);
            if (name.Contains("Highlight")) parameters.Add("HighlightColorAlpha");
            if (name.Contains("Hue")) parameters.Add("HueColor");
            if (name.Contains("Skinned")) parameters.Add("skinnedMatricesVS20");
            if (name.Contains("_A") || name.Contains("Bloom")) parameters.AddRange(Lights);
            if (name.Contains("Terrain")) parameters.AddRange(Terrain);
            if (name.Contains("Normal")) parameters.AddRange(name.Contains("Terrain") ? TerrainNormals : new string[] { "NormalTexture" });
            if (name.Contains("Specular")) parameters.Add("SpecularTexture");
            return parameters;
        }

        static void WriteTexture(string file, byte r, byte g, byte b)
        {
            Write(file, Texture2DWriter.ReaderName, w => Texture2DWriter.Write(w, SurfaceFormat.Color, 1, 1, new byte[] { r, g, b, 255 }));
        }

        /// <summary>
        /// A fixed-width font of the printable ASCII characters, '?' standing in for the others.
        /// </summary>
        static void WriteFont(string file)
        {
            Dictionary<char, float> widths = new Dictionary<char, float>();
            for (char c = ' '; c <= '~'; c++) widths.Add(c, 8);
            Write(file, SpriteFontWriter.ReaderName, w => SpriteFontWriter.Write(w, 16, 0, '?', widths));
        }
    }
}
