/*
 * Runs the Masters game end to end over the shipped content, feeding frame input from a reader set
 * on Game.FrameInput and, where a test needs it, capturing the console to read what the game
 * prints. One test runs the game until Back ends it, one builds a particle emitter and a
 * ComboBoxDrop inside a frame and expects no console output, and one starts through the assembly's
 * entry point with Maps.bpa moved away and expects the exception on the console. Game.FrameInput,
 * Console.Out and the moved file are restored in finally blocks.
 */
using System;
using System.IO;
using BrainEngine.BrainParticleSpace;
using BrainEngine.Interface.Controls;
using Masters;
using Microsoft.Xna.Framework;
using Xunit;

namespace BrainEngine.Tests
{
    public class LauncherTests
    {
        [Fact]
        public void GameStartsOverShippedContentAndExitsOnBack()
        {
            // One empty line, then Back, then ten more lines the game never gets to read.
            StringReader input = new StringReader("\nBack\n" + new string('\n', 10));
            Game.FrameInput = input;
            try
            {
                using (MastersApplication.Singleton = new MastersApplication(true))
                {
                    MastersApplication.Singleton.Run();
                    Assert.True(MastersApplication.Singleton.Scene.SceneAddedToRenderer);
                    Assert.Null(MastersApplication.Singleton.ThreadException);
                }
            }
            finally
            {
                Game.FrameInput = null;
            }
            // Back ends the game within a frame of being read, long before input runs out.
            Assert.True(input.ReadToEnd().Length > 5);
        }

        /// <summary>
        /// The textures every particle emitter and every ComboBox load by a fixed name are shipped: none prints a
        /// load failure on the screen.
        /// </summary>
        [Fact]
        public void ShippedContentHoldsTheTexturesOfEmittersAndComboBoxes()
        {
            StringWriter screen = new StringWriter();
            BrainParticleEmitter emitter = null;
            using (GameRun run = new GameRun())
            {
                run.Play(frame =>
                {
                    TextWriter console = Console.Out;
                    // Output is captured only while the two objects are built, so anything printed
                    // comes from their texture loads.
                    Console.SetOut(screen);
                    try
                    {
                        emitter = new BrainSceneObjectParticleEffect().AddSimpleEmitter("e");
                        // Built only for the textures it loads.
                        new ComboBoxDrop();
                    }
                    finally
                    {
                        Console.SetOut(console);
                    }
                    return null;
                });
            }
            Assert.NotNull(emitter.BrainMaterial.DiffuseTexture);
            Assert.Equal("", screen.ToString());
        }

        [Fact]
        public void CrashScreenShowsTheExceptionThatStoppedTheGame()
        {
            string maps = Path.Combine(AppContext.BaseDirectory, "Content", "Maps.bpa");
            // Moving the archive away makes startup fail; the finally block moves it back whatever
            // happens.
            File.Move(maps, maps + ".away");
            TextWriter console = Console.Out;
            StringWriter screen = new StringWriter();
            try
            {
                Console.SetOut(screen);
                Game.FrameInput = new StringReader("Back\n");
                // Starts the game as a launch would, with no arguments; the exception is expected
                // on the console rather than thrown here.
                typeof(MastersApplication).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
            }
            finally
            {
                Console.SetOut(console);
                Game.FrameInput = null;
                File.Move(maps + ".away", maps);
            }
            Assert.Contains("System.IO.FileNotFoundException", screen.ToString());
            Assert.Contains("Maps.bpa", screen.ToString());
        }
    }
}
