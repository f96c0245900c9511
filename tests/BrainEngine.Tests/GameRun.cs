using System;
using System.IO;
using Masters;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Input;

namespace BrainEngine.Tests
{
    /// <summary>
    /// Runs the game as the launcher does, over the shipped content with a test's own assets added to
    /// its packs in a temporary folder (e.g. its own Content\Maps\start), one frame per call of the
    /// frame callback, which gets the frame number and gives that frame's input line (null ends).
    /// Between frames the update thread waits, so the callback may look at the engine's state.
    /// </summary>
    sealed class GameRun : IDisposable
    {
        static readonly string[] Packs = { "Shaders", "Effects", "Textures", "Creatures", "Models", "Fonts", "Maps" };

        public readonly string Root = Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
        string Staging { get { return Root + "staging" + Path.DirectorySeparatorChar; } }

        /// <summary>
        /// Writes an asset, e.g. Add(@"Content\Maps\start", "BrainEngine.ContentReaders.SceneReader", w => w.Write(0)).
        /// </summary>
        public void Add(string asset, string reader, Action<ContentWriter> body, params string[] extraReaders)
        {
            string file = Staging + asset.Replace('\\', Path.DirectorySeparatorChar) + ".xnb";
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = File.Create(file)) ContentWriter.WriteXnb(stream, reader, body, extraReaders);
        }

        public MastersApplication Play(Func<int, string> frame, bool xbox360 = true)
        {
            string shipped = Path.Combine(AppContext.BaseDirectory, "Content");
            foreach (string pack in Packs)
            {
                // The shipped pack's entries, unless the test wrote its own of the same name.
                BrainPackerContent content = new BrainPacker(Path.Combine(shipped, pack + ".bpa")).Content;
                foreach (BrainPackerContentEntry entry in content.mEntries)
                {
                    string file = Staging + entry.Name.Replace('\\', Path.DirectorySeparatorChar);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    if (!File.Exists(file)) File.WriteAllBytes(file, content.GetData(entry.Name.Substring(0, entry.Name.Length - 4)).ToArray());
                }
                Directory.CreateDirectory(Staging + "Content" + Path.DirectorySeparatorChar + pack);
                Directory.CreateDirectory(Root + "Content");
                new BrainPacker().Pack(Staging, Staging + "Content" + Path.DirectorySeparatorChar + pack, Root + "Content" + Path.DirectorySeparatorChar + pack + ".bpa", new string[] { ".xnb" });
            }
            Directory.CreateDirectory(Root + "interface");
            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "interface")))
            {
                File.Copy(file, Root + "interface" + Path.DirectorySeparatorChar + Path.GetFileName(file));
            }

            // Nothing held from an earlier test's input.
            GamePad.SetState(PlayerIndex.One, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad()));
            Keyboard.SetState(new KeyboardState());
            MastersApplication game = MastersApplication.Singleton = new MastersApplication(xbox360);
            GameData.SetRootDirectory(Root);
            Game.FrameInput = new FrameReader(frame);
            try
            {
                game.Run();
            }
            finally
            {
                Game.FrameInput = null;
            }
            return game;
        }

        public void Dispose()
        {
            if (MastersApplication.Singleton != null) MastersApplication.Singleton.Dispose();
            Directory.SetCurrentDirectory(AppContext.BaseDirectory);
            Directory.Delete(Root, true);
        }

        sealed class FrameReader : TextReader
        {
            readonly Func<int, string> m_Frame;
            int m_Count;
            public FrameReader(Func<int, string> frame) { m_Frame = frame; }
            public override string ReadLine() { return m_Frame(++m_Count); }
        }
    }
}
