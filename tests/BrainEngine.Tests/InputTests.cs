/*
 * Drives the engine's input layer with scripted device states and checks what its gamepad,
 * UI-movement and keyboard queries report. The gamepad test runs GameRun frames whose callback
 * returns the button names to hold on the next frame, and null ends the run. The other two tests
 * set a device state and call BeginUpdate themselves. GamePad and Keyboard states are static and
 * shared between tests, so each test restores them in a finally block, and the keyboard test also
 * puts back the BrainInputDevice singleton it replaces.
 */
using System;
using System.Collections.Generic;
using BrainEngine.BrainInput;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BrainEngine.Tests
{
    public class InputTests
    {
        [Fact]
        public void GamepadEdgesFollowTheFrames()
        {
            List<string> seen = new List<string>();
            BrainInputGamepad pad = null;
            // The line returned by frame n is what frame n+1 sees, and an empty line releases
            // everything; each name is a Buttons member, so D-pad and thumbstick directions are
            // held like buttons.
            string[] lines = { "A", "A", "", "DPadDown LeftTrigger LeftThumbstickRight", "DPadDown LeftTrigger LeftThumbstickRight", "" };
            try
            {
                using (GameRun run = new GameRun())
                {
                    run.Play(frame =>
                    {
                        // Frame 1 has no line before it, so recording starts at frame 2 and yields
                        // one row for each of frames 2 to 7.
                        if (frame > 1)
                        {
                            BrainInputDevice input = BrainInputDevice.Singleton;
                            pad = input.Gamepads[0];
                            seen.Add(string.Join(" ", pad.IsButtonPressed(Buttons.A), pad.IsButtonPressedOnce(Buttons.A), pad.IsButtonReleased(Buttons.A),
                                input.HasUIMovementDown(), input.HasUIMovementRight(), pad.LeftTriggerForce(), pad.LeftThumbDirection(), input.IsAnyControllerButtonPressedOnce(Buttons.A)));
                        }
                        // Set on frame 6 so the update of frame 7, the last one, sees B newly down
                        // on player Two; the asserts after Play read that frame's state.
                        if (frame == 6)
                            GamePad.SetState(PlayerIndex.Two, new GamePadState(new GamePadThumbSticks(), new GamePadTriggers(), new GamePadButtons(Buttons.B), new GamePadDPad()));
                        return frame <= lines.Length ? lines[frame - 1] : null;
                    });
                    PlayerIndex? player;
                    Assert.True(BrainInputDevice.Singleton.IsAnyControllerButtonPressedOnce(Buttons.B, out player));
                    Assert.Equal(PlayerIndex.Two, player);
                    // Gamepads[1] is the pad whose state was just set for player Two; Gamepads[2]
                    // has no state set by this test and reads as disconnected.
                    Assert.True(BrainInputDevice.Singleton.Gamepads[1].IsConnected());
                    Assert.False(BrainInputDevice.Singleton.Gamepads[2].IsConnected());
                }
            }
            finally
            {
                GamePad.SetState(PlayerIndex.Two, new GamePadState());
            }
            // A is pressed once on its first frame, held on the second, and reported released on
            // the frame after it goes up; DPadDown and the right thumbstick count as UI movement
            // only on the frame they go down, while the trigger force of 1 and the thumb direction
            // (1, 0) last as long as they are held.
            Assert.Equal(new string[] {
                "True True False False False 0 {X:0 Y:0} True",
                "True False False False False 0 {X:0 Y:0} False",
                "False False True False False 0 {X:0 Y:0} False",
                "False False False True True 1 {X:1 Y:0} False",
                "False False False False False 1 {X:1 Y:0} False",
                "False False False False False 0 {X:0 Y:0} False" }, seen);
        }

        [Theory]
        [InlineData(0.1f, 0.9f, 0f, 0.9f, true)]
        [InlineData(-0.14f, 0.14f, 0f, 0f, false)]
        [InlineData(-0.5f, 0f, -0.5f, 0f, true)]
        public void ThumbstickAxesBelowTheDeadZoneReadZero(float x, float y, float deadX, float deadY, bool direction)
        {
            // Built for player Three directly rather than taken from the singleton; each
            // BeginUpdate reads the current GamePad state.
            BrainInputGamepad pad = new BrainInputGamepad(PlayerIndex.Three);
            try
            {
                // Both sticks get the same value, so the left and right readings are checked
                // against one expectation.
                GamePad.SetState(PlayerIndex.Three, new GamePadState(new GamePadThumbSticks(new Vector2(x, y), new Vector2(x, y)), new GamePadTriggers(), new GamePadButtons(), new GamePadDPad()));
                pad.BeginUpdate();
                // Each axis is cut separately: in the first case X at 0.1 reads 0 while Y keeps
                // 0.9, and in the second both 0.14 axes read 0, so no direction is reported.
                Assert.Equal(new Vector2(deadX, deadY), pad.LeftThumbDirection());
                Assert.Equal(new Vector2(deadX, deadY), pad.RightThumbDirection());
                Assert.Equal(direction, pad.HasLeftThumbDirection());
                Assert.Equal(direction, pad.HasRightThumbDirection());
                // The thumbstick-left button counts only past -0.15, so -0.5 presses it and -0.14
                // does not.
                Assert.Equal(x < -0.15f, pad.IsButtonPressedOnce(Buttons.LeftThumbstickLeft));
                pad.BeginUpdate();
                // A second update with the stick unchanged clears the pressed-once edge.
                Assert.False(pad.IsButtonPressedOnce(Buttons.LeftThumbstickLeft));
            }
            finally
            {
                GamePad.SetState(PlayerIndex.Three, new GamePadState());
            }
        }

        [Fact]
        public void KeysGoingDownWriteIntoAWritingSpeechWriter()
        {
            BrainInputDevice old = BrainInputDevice.Singleton;
            // A fresh device replaces the singleton so no keys are remembered as down from earlier
            // tests.
            BrainInputDevice input = BrainInputDevice.Singleton = new BrainInputDevice(IntPtr.Zero);
            SpeechWriter writer = new SpeechWriter();
            writer.UsesBlinkCursor = false;
            // Sets the keys held, runs one input update and returns what the writer holds after
            // it.
            Func<Keys[], string> type = keys => { Keyboard.SetState(new KeyboardState(keys)); input.BeginUpdate(); return writer.SpeechWritten; };
            try
            {
                // A goes down before writing begins, so it is already held when the writer starts.
                type(new Keys[] { Keys.A });
                writer.BeginWriting(null);
                // A only stays held and no key goes down, so nothing is written.
                Assert.Null(type(new Keys[] { Keys.A }));
                // Only B goes down while A stays held, so just a lowercase b is added; with
                // RightShift held on the next frame the letter comes out uppercase.
                Assert.Equal("b", type(new Keys[] { Keys.A, Keys.B }));
                Assert.Equal("bC", type(new Keys[] { Keys.RightShift, Keys.C }));
                // Space and D7 write a space and a 7; Enter and F1 on the next frame add nothing.
                Assert.Equal("bC 7", type(new Keys[] { Keys.Space, Keys.D7 }));
                Assert.Equal("bC 7", type(new Keys[] { Keys.Enter, Keys.F1 }));
                // Back removes the last character.
                Assert.Equal("bC ", type(new Keys[] { Keys.Back }));
                writer.EndWriting();
                // After EndWriting a new key adds nothing, and LastFullSentence keeps the text as
                // it stood.
                Assert.Equal("bC ", type(new Keys[] { Keys.D }));
                Assert.Equal("bC ", writer.LastFullSentence);
            }
            finally
            {
                Keyboard.SetState(new KeyboardState());
                BrainInputDevice.Singleton = old;
            }
        }
    }
}
