/*
 * Round-trip tests for the engine utilities: the XML writer and reader, the pooled byte buffer,
 * the line counter, file lookup, the debug log, the timer, the update thread and the per-platform
 * settings. Tests that touch the disk work in a fresh folder from TempRoot and delete it
 * afterwards. The thread tests poll with SpinWait and a 5 s limit instead of joining. The settings
 * test sets the static screen mode and then restores the standard Windows layout.
 */
using System;
using System.IO;
using System.Threading;
using BrainEngine;
using BrainEngine.BrainCode;
using BrainEngine.BrainEngine2;
using BrainEngine.BrainMemory;
using BrainEngine.BrainParticleSpace;
using BrainEngine.Interface;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BrainEngine.Tests
{
    public class UtilityTests
    {
        /// <summary>
        /// Creates a new, uniquely named temp folder and returns its path with a trailing
        /// separator, so callers can append file names directly.
        /// </summary>
        static string TempRoot()
        {
            // The path ends in a separator, so root + "a.cs" gives a file inside the folder.
            return Directory.CreateTempSubdirectory().FullName + Path.DirectorySeparatorChar;
        }

        [Fact]
        public void XmlIsWrittenAndReadBack()
        {
            string root = TempRoot();
            BrainXmlWriter writer = new BrainXmlWriter();
            writer.StartNode("Effect");
            writer.WriteAttribute("Name", "Smoke");
            // Each typed overload writes a value that the matching static Get parser in
            // BrainXmlReader is expected to read back exactly.
            writer.WriteAttribute("Color", new Color(10, 20, 30, 40));
            writer.WriteAttribute("Position", new Vector3(1.5f, -2f, 3f));
            writer.WriteAttribute("Attenuation", new Attenunation(1f, 10.5f));
            // A MinMaxVar is expected to read back as a two-element float array, min first, then
            // max.
            writer.WriteAttribute("Angles", new MinMaxVar<float>(15f, 90f));
            writer.WriteAttribute("Colors", new Color[] { new Color(1, 2, 3, 4), new Color(5, 6, 7, 8) });
            writer.WriteAttribute("Points", new Vector3[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) });
            // The enum is stored by its name, which GetEmitterType turns back into the value.
            writer.WriteAttribute("EmitterType", EmitterType.Explosion.ToString());
            writer.StartNode("Emitter");
            writer.WriteAttribute("Count", 7);
            writer.CloseNode();
            // Both nodes are closed before CloseFile, which the writer requires; the rule tests
            // show that an open node makes it throw.
            writer.CloseNode();
            writer.CloseFile(root + "effect.xml");

            System.Xml.XmlElement effect = new BrainXmlReader(root + "effect.xml").RootElement;
            Assert.Equal("Effect", effect.Name);
            Assert.Equal("Smoke", effect.GetAttribute("Name"));
            Assert.Equal(new Color(10, 20, 30, 40), BrainXmlReader.GetColor(effect.GetAttribute("Color")));
            Assert.Equal(new Vector3(1.5f, -2f, 3f), BrainXmlReader.GetVector3(effect.GetAttribute("Position")));
            Attenunation attenuation = BrainXmlReader.GetAttenuation(effect.GetAttribute("Attenuation"));
            Assert.Equal(1f, attenuation.Start);
            Assert.Equal(10.5f, attenuation.End);
            Assert.Equal(new float[] { 15f, 90f }, BrainXmlReader.GetFloatArray(effect.GetAttribute("Angles")));
            Assert.Equal(new Color[] { new Color(1, 2, 3, 4), new Color(5, 6, 7, 8) }, BrainXmlReader.GetColorArray(effect.GetAttribute("Colors")));
            Assert.Equal(new Vector3[] { new Vector3(1, 2, 3), new Vector3(4, 5, 6) }, BrainXmlReader.GetVector3Array(effect.GetAttribute("Points")));
            Assert.Equal(EmitterType.Explosion, BrainXmlReader.GetEmitterType(effect.GetAttribute("EmitterType")));
            // Emitter was the only child written, so FirstChild is that element, and its int
            // attribute is read as the raw text "7".
            Assert.Equal("7", ((System.Xml.XmlElement)effect.FirstChild).GetAttribute("Count"));
            Directory.Delete(root, true);
        }

        [Fact]
        public void ByteBufferFromThePoolReadsBackItsValues()
        {
            // This uses the shared pool on BrainRoot, so the buffer is released at the end to
            // leave the pool as it was found.
            BrainByteBufferPool pool = BrainRoot.MemoryManager.ByteBufferPool;
            BrainByteBuffer buffer = pool.AcquireByteBuffer();
            buffer.Acquire();
            buffer.AddBytes(-1234);
            buffer.AddBytes(2.5f);
            buffer.AddBytes(true);
            // "héllo" has five characters, but é takes two bytes in UTF-8, which is why the read
            // further down asks for 6 bytes.
            buffer.AddBytes("héllo");
            buffer.AddBytes(new byte[] { 9, 8 });

            // Values are read back in the order they were written, because each read moves forward
            // through the same buffer.
            Assert.Equal(-1234, buffer.ReadInt());
            Assert.Equal(2.5f, buffer.ReadFloat());
            Assert.True(buffer.ReadBool());
            Assert.Equal("héllo", buffer.ReadString(6));
            Assert.Equal(new byte[] { 9, 8 }, buffer.ReadBytes(2));

            // Releasing and then acquiring again must return the same instance; it is released a
            // second time so the shared pool is not left short.
            pool.ReleaseLock(buffer);
            Assert.Same(buffer, pool.AcquireByteBuffer());
            pool.ReleaseLock(buffer);
        }

        [Fact]
        public void LinesAreCountedInATreeWithSubfolders()
        {
            string root = TempRoot();
            Directory.CreateDirectory(root + Path.Combine("Sub", "Deeper"));
            // This counts 4 lines, because the blank line counts too. b.cs counts 2 without a
            // final newline and c.cs counts 1, which gives the expected 7. notes.txt is skipped
            // because only .cs files are counted.
            File.WriteAllText(root + "a.cs", "one\ntwo\n\nfour\n");
            File.WriteAllText(root + Path.Combine("Sub", "b.cs"), "one\ntwo");
            File.WriteAllText(root + Path.Combine("Sub", "Deeper", "c.cs"), "one\n");
            File.WriteAllText(root + Path.Combine("Sub", "notes.txt"), "not\ncounted\n");

            Assert.Equal(7, BrainLineCounter.GetLineCount(root));
            Directory.Delete(root, true);
        }

        [Fact]
        public void FileIsFoundInASubfolder()
        {
            string root = TempRoot();
            // The working directory is saved so the finally block can restore it, whatever the
            // lookups below did to it.
            string current = Directory.GetCurrentDirectory();
            string file = root + Path.Combine("Content", "Textures", "Sub", "Rock.png");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, "");
            try
            {
                // Searching with "ROCK.PNG" is expected to return a backslash-separated path
                // ending in the lower-cased search name, not the file's own casing.
                Assert.Equal(root + "Content\\Textures\\Sub\\rock.png", BrainIO.FindFileWithName(root, "ROCK.PNG"));
                // These lookups must return the real path with the file's own casing.
                Assert.Equal(file, Helper.FindFile(root, "Rock.png"));
                GameData.SetRootDirectory(root);
                Assert.Equal(file, GameData.FindFile("Rock.png"));
                // The names listed are expected relative to the root set above, with backslash
                // separators.
                Assert.Equal(new string[] { "Content\\Textures\\Sub\\Rock.png" }, GameData.GetAllDirectoryFiles("Content\\Textures\\Sub\\", "*.png"));
            }
            finally
            {
                Directory.SetCurrentDirectory(current);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void LogIsWrittenToItsFile()
        {
            string root = TempRoot();
            BrainDebugger.Initialize(root + "log.txt");
            // The test expects the outer and the inner exception messages on separate lines,
            // followed by the "done" entry.
            new BrainLog().Write(new Exception("outer", new Exception("inner")));
            BrainDebugger.Log("done");
            // The file is read only after this call, which is expected to write the collected log
            // to the path given to Initialize.
            BrainDebugger.Dumptofile();

            string nl = Environment.NewLine;
            Assert.Equal("outer" + nl + "inner" + nl + "done" + nl, File.ReadAllText(root + "log.txt"));
            Directory.Delete(root, true);
        }

        [Fact]
        public void TimerMeasuresElapsedTime()
        {
            BrainTimer timer = new BrainTimer();
            timer.Start();
            Thread.Sleep(50);
            timer.Tick();

            // TimeNow is in seconds. The lower bound sits a little under the 50 ms sleep to allow
            // for timer resolution, and the upper bound is loose for busy machines.
            Assert.InRange(timer.TimeNow, 0.045, 5.0);
            // The milliseconds value must equal the seconds value times 1000, to six places.
            Assert.Equal(timer.TimeNow * 1000.0, timer.TimeNowMilliseconds, 6);
        }

        [Fact]
        public void ThreadRunsItsCallbackUntilStopped()
        {
            BrainThread thread = new BrainThread(1);
            int calls = 0;
            TimeSpan total = TimeSpan.Zero;
            // The callback runs on the worker thread; it counts its calls and keeps the latest
            // game time.
            thread.UpdateCallback = delegate(BrainTime time) { calls++; total = time.TotalGameTime; Thread.Sleep(1); };
            thread.Resume();
            // Waits up to 5 s for more than three calls, which shows that the loop repeats rather
            // than running once.
            Assert.True(SpinWait.SpinUntil(() => calls > 3, 5000));
            // Clearing this flag is how the loop is told to end, and ThreadCompleted is then
            // expected to become true.
            thread.KeepUpdateThreadAlive = false;

            Assert.True(SpinWait.SpinUntil(() => thread.ThreadCompleted, 5000));
            Assert.Null(thread.ThreadException);
            // A positive total shows that game time advanced across the calls.
            Assert.True(total > TimeSpan.Zero);
        }

        [Fact]
        public void ThreadKeepsTheExceptionOfItsCallback()
        {
            BrainThread thread = new BrainThread(1);
            thread.UpdateCallback = delegate(BrainTime time) { throw new InvalidOperationException("update failed"); };
            thread.Resume();

            Assert.True(SpinWait.SpinUntil(() => thread.ThreadCompleted, 5000));
            // An exception in the callback is expected to end the thread and be kept in
            // ThreadException rather than being thrown out.
            Assert.Equal("update failed", thread.ThreadException.Message);
        }

        [Theory]
        [InlineData(EngineSettingsPlatform.Windows, 640, 480, ShadowQuality.None, false, 1200f)]
        [InlineData(EngineSettingsPlatform.Xbox360, 1280, 720, ShadowQuality.Bit32Soft, true, 900f)]
        public void SettingsPerPlatformSetTheScreenMode(EngineSettingsPlatform platform, int width, int height, ShadowQuality shadows, bool widescreen, float virtualHeight)
        {
            EngineSettings settings = new EngineSettings(platform);
            Assert.Equal(width, settings.ResolutionWidth);
            Assert.Equal(height, settings.ResolutionHeight);
            Assert.Equal(shadows, settings.Shadows);
            Assert.Equal(widescreen, settings.Fullscreen);

            // DetermineAndSetScreenMode takes no settings, so they are stored on BrainRoot first.
            BrainRoot.EngineSettings = settings;
            EngineSettings.DetermineAndSetScreenMode();
            Assert.Equal(widescreen, BrainRoot.IsWidescreen);
            Assert.Equal(virtualHeight, InterfaceDevice.VirtualHeight);
            BrainRoot.EngineSettings = new EngineSettings(EngineSettingsPlatform.Windows);
            EngineSettings.DetermineAndSetScreenMode(); // back to the standard layout for other tests
        }
    }
}
