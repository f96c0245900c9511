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

        // Parameters the engine looks up by name; every BrainEffectSemanticID name is added too.
        static readonly string[] NamedParameters = {
            "shadowMapTexture0", "shadowMapTexture1", "shadowMapTexture2", "WorldMin", "WorldMax", "SplitDistances",
            "ShadowSceneViewProjection", "ShadowMatrixRT0", "ShadowMatrixRT1", "ShadowMatrixRT2", "ShadowMapSize",
            "ShadowIntensity", "SceneAmbientLighting", "OmniLightRangeShared", "OmniLightPositionShared",
            "OmniLightColorShared", "LightWorldViewProjection", "HeightFogColor", "FogParameters", "FogOfWarTexture",
            "FarClipPlane", "CameraPosition", "BlurFactor", "BloomThreshold", "BloomSaturation", "BloomIntensity",
            "BaseTexture", "BaseSaturation", "BaseIntensity", "BackBufferTexture0", "BackBufferTexture1" };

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
        /// One stand-in effect per loaded ShaderList name, each with the parameters the engine binds
        /// (the Gaussian blur's sample arrays hold 15 elements) and its techniques, one pass each.
        /// </summary>
        static void WriteShaders(string folder)
        {
            List<KeyValuePair<string, int>> parameters = new List<KeyValuePair<string, int>>();
            foreach (string name in Enum.GetNames(typeof(BrainEffectSemanticID)))
            {
                if (name != "Unknown" && name != "Count") parameters.Add(new KeyValuePair<string, int>(name, 0));
            }
            foreach (string name in NamedParameters) parameters.Add(new KeyValuePair<string, int>(name, 0));
            parameters.Add(new KeyValuePair<string, int>("SampleWeights", 15));
            parameters.Add(new KeyValuePair<string, int>("SampleOffsets", 15));
            KeyValuePair<string, int>[] techniques = {
                new KeyValuePair<string, int>("Default", 1),
                new KeyValuePair<string, int>("RenderShadowMap", 1),
                new KeyValuePair<string, int>("RenderShadowMapSkin", 1) };
            for (int i = 1; i < (int)ShaderList.Count; i++)
            {
                Write(Path.Combine(folder, ((ShaderList)i).ToString() + ".xnb"), EffectWriter.ReaderName,
                    w => EffectWriter.Write(w, parameters, techniques));
            }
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
