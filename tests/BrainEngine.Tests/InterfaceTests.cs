/*
 * Runs the interface layer inside GameRun frames and checks controls, focus, text layout, fades
 * and screen modes through what they report or what reaches the 2D render list. Mouse input is set
 * per frame with MouseAt, which maps virtual units to back-buffer pixels. Tests read render items
 * a frame or more after showing a form. Focus, widescreen mode, the mouse and the
 * SpriteBatch.StringDrawn hook are static, so tests that change them set or restore them. Play's
 * default runs the Xbox 360 set-up, which the screen-mode test shows to be the widescreen one.
 */
using System;
using System.Collections.Generic;
using BrainEngine.BrainGraphics;
using BrainEngine.Interface;
using BrainEngine.Interface.Controls;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BrainEngine.Tests
{
    public class InterfaceTests
    {
        /// <summary>
        /// Texture path given to buttons, checkboxes and track bars; the first test shows a button
        /// given it draws GraphicDevice.WhiteTexture itself.
        /// </summary>
        const string White = @"Content\Textures\White";

        /// <summary>
        /// Puts the mouse over a point given in virtual units, through the back buffer's pixels.
        /// </summary>
        static void MouseAt(float x, float y, bool left, int wheel = 0)
        {
            // Divides by the virtual size, multiplies by the back buffer's and rounds to the
            // nearest pixel; the wheel value is passed as given, so a test keeps it at 120 across
            // frames to make a single change.
            Mouse.SetState(new MouseState(
                (int)Math.Round(x / InterfaceDevice.VirtualWidth * GraphicDevice.PresentParameters.BackBufferWidth),
                (int)Math.Round(y / InterfaceDevice.VirtualHeight * GraphicDevice.PresentParameters.BackBufferHeight),
                wheel, left ? ButtonState.Pressed : ButtonState.Released,
                ButtonState.Released, ButtonState.Released, ButtonState.Released, ButtonState.Released));
        }

        static SpriteFont DefaultFont()
        {
            // The font the layout tests measure against, 8 units a character in standard mode.
            return GraphicDevice.ContentPipeline.Load<SpriteFont>(@"Content\Fonts\Default");
        }

        static List<Brain2DRawRenderData> Items2D()
        {
            // Items of the first 2D geometry buffer, read a couple of frames after a form is shown
            // to find what was drawn.
            return GraphicDevice.Renderer.RenderBuffers.Geometry2D[0].Items;
        }

        /// <summary>
        /// Plays the game with the given frame callback, the mouse released at its corner after.
        /// </summary>
        static void Play(Func<int, string> frame, bool xbox360 = true)
        {
            using (GameRun run = new GameRun())
            {
                // The finally block releases the mouse even when Play throws, so the next test
                // does not start with the button down.
                try { run.Play(frame, xbox360); }
                finally { Mouse.SetState(new MouseState()); }
            }
        }

        [Fact]
        public void FormWithControlsReachesThe2DList()
        {
            Brain2DRawRenderData quad = null, text = null;
            // Frame 1 shows the form without a fade, frame 3 reads the drawn items, and returning
            // null from frame 3 ends the run.
            Play(frame =>
            {
                if (frame == 1)
                {
                    Form form = new Form();
                    form.Controls.Add(new UIButton(100, 200, 0, 60, 30, White, null));
                    Label label = new Label(300, 400, 0, "Hello");
                    label.Font = DefaultFont();
                    form.Controls.Add(label);
                    form.Show(ControlShowOptions.Immediate);
                }
                if (frame == 3)
                {
                    quad = Items2D().Find(i => i.Type == Brain2DType.Quad);
                    text = Items2D().Find(i => i.Type == Brain2DType.Text);
                }
                return frame < 3 ? "" : null;
            });
            // The button is drawn 320 to the right by the widescreen offset, while the label's
            // text item keeps its position (300, 400); alpha is already 255 two frames after an
            // Immediate show.
            Assert.Equal(new Rectangle(100 + 320, 200, 60, 30), quad.Rectangle);
            // The White path resolves to the shared white texture object, not a copy.
            Assert.Same(GraphicDevice.WhiteTexture, quad.Texture);
            Assert.Equal(255, quad.Color.A);
            Assert.Equal("Hello", text.FinalText.ToString());
            Assert.Equal(new Vector2(300, 400), text.Position);
        }

        [Fact]
        public void ClickTogglesCheckboxAndMovesFocus()
        {
            Checkbox box = null;
            UIButton button = null;
            bool checkedAfterFirstClick = false;
            Control focusAfterFirstClick = null;
            Play(frame =>
            {
                switch (frame)
                {
                    case 1:
                        Form form = new Form();
                        // Its size is set after construction so the click point below falls inside
                        // 100 to 200 by 100 to 150.
                        box = new Checkbox(100, 100, White, null, White);
                        box.Width = 100; box.Height = 50;
                        button = new UIButton(400, 100, 0, 100, 50, White, null);
                        form.Controls.Add(box);
                        form.Controls.Add(button);
                        form.Show(ControlShowOptions.Immediate);
                        // Focus is cleared after showing so frame 4 can tell whether the checkbox
                        // click gave focus; it reads null, as a checkbox does not take focus.
                        InterfaceDevice.FocusedControl = null;
                        // (150, 125) is the checkbox's centre; the mouse starts up there so frame
                        // 2 is a fresh press and frame 3 the release that toggles it.
                        MouseAt(150, 125, false); break;
                    case 2: MouseAt(150, 125, true); break;
                    case 3: MouseAt(150, 125, false); break;
                    case 4:
                        checkedAfterFirstClick = box.IsChecked;
                        focusAfterFirstClick = InterfaceDevice.FocusedControl;
                        // (450, 120) lies inside the button, 400 to 500 by 100 to 150; the press
                        // and release on frames 4 and 5 give it focus.
                        MouseAt(450, 120, true); break;
                    case 5: MouseAt(450, 120, false); break;
                }
                return frame < 6 ? "" : null;
            });
            Assert.True(checkedAfterFirstClick);
            Assert.Null(focusAfterFirstClick);
            Assert.True(box.IsChecked);
            Assert.Same(button, InterfaceDevice.FocusedControl);
            Assert.True(button.Focused);
        }

        /// <summary>
        /// The default font is 8 wide a character: "Hi 2" is 32 wide, so a cap of 3 characters or of width 30
        /// keeps "Hi "; a read-only box takes focus and no text.
        /// </summary>
        [Theory]
        [InlineData(int.MaxValue, int.MaxValue, false, "Hi 2")]
        [InlineData(3, int.MaxValue, false, "Hi ")]
        [InlineData(int.MaxValue, 30, false, "Hi ")]
        [InlineData(int.MaxValue, int.MaxValue, true, null)]
        public void TypedKeysReachAFocusedTextboxUpToItsCaps(int maxChars, int maxWidth, bool readOnly, string typed)
        {
            Textbox textbox = null;
            Play(frame =>
            {
                switch (frame)
                {
                    case 1:
                        Form form = new Form();
                        textbox = new Textbox(100, 100, 0, 300, 40, null);
                        textbox.UsesBlinkCursor = false;
                        textbox.Font = DefaultFont();
                        textbox.MaxChars = maxChars;
                        textbox.MaxWidth = maxWidth;
                        textbox.ReadOnly = readOnly;
                        form.Controls.Add(textbox);
                        form.Show(ControlShowOptions.Immediate);
                        // (150, 120) is inside the 300 by 40 box at (100, 100); the click over
                        // frames 1 and 2 focuses it before any typing.
                        MouseAt(150, 120, true); break;
                    case 2: MouseAt(150, 120, false); break;
                    // Each frame's line is held on the next frame only, so each key goes down
                    // once: shift with H gives H, and I, on a line of its own, stays lowercase.
                    case 3: return "LeftShift H";
                    case 4: return "I";
                    case 5: return "Space";
                    case 6: return "D2";
                }
                // Frame 7 returns an empty line that releases the last key, and frame 8 ends the
                // run.
                return frame < 8 ? "" : null;
            });
            Assert.True(textbox.Focused);
            Assert.Equal(typed, textbox.Text.Chars);
        }

        [Fact]
        public void TrackBarDragsWhilePressedOnItsKnob()
        {
            UITrackBar bar = null;
            float dragged = -1;
            using (GameRun run = new GameRun())
            {
                // A 225 by 1 colour texture, four bytes a pixel and all zero, which gives the
                // track a width of 225.
                run.Add(@"Content\Textures\track", Texture2DWriter.ReaderName, w => Texture2DWriter.Write(w, SurfaceFormat.Color, 225, 1, new byte[225 * 4]));
                try
                {
                    run.Play(frame =>
                    {
                        switch (frame)
                        {
                            case 1:
                                Form form = new Form();
                                bar = new UITrackBar(100, 500, @"Content\Textures\track", White);
                                bar.Width = 20; bar.Height = 20;
                                form.Controls.Add(bar);
                                form.Show(ControlShowOptions.Immediate);
                                // The knob is 20 by 20 at (100, 500), so (110, 510) is its centre;
                                // the mouse is up there first so frame 2 presses on the knob.
                                MouseAt(110, 510, false); break;
                            case 2: MouseAt(110, 510, true); break;
                            // Dragging 102.5 to the right while pressed matches half the 205 the
                            // knob can travel on a 225-wide track less its own 20.
                            case 3: MouseAt(212.5f, 510, true); break;
                            case 4: dragged = bar.SliderPercentage; MouseAt(212.5f, 510, false); break;
                            // After the release a move to 300 leaves the knob where it was, as the
                            // asserts after the run show.
                            case 5: MouseAt(300, 510, false); break;
                        }
                        return frame < 6 ? "" : null;
                    });
                }
                finally { Mouse.SetState(new MouseState()); }
            }
            Assert.Equal(0.5f, dragged);
            Assert.Equal(0.5f, bar.SliderPercentage);
            // X is the knob's left edge: 100 plus the 102.5 dragged.
            Assert.Equal(100 + 102.5f, bar.X);
        }

        [Fact]
        public void TextWrapsAndAlignsAroundItsPosition()
        {
            string wrapped = null;
            List<KeyValuePair<string, Vector2>> drawn = new List<KeyValuePair<string, Vector2>>();
            // Records each string SpriteBatch draws with its position; the hook is static and
            // cleared in the finally block.
            SpriteBatch.StringDrawn = (s, p) => drawn.Add(new KeyValuePair<string, Vector2>(s, p));
            try
            {
                Play(frame =>
                {
                    if (frame == 2)
                    {
                        // The font is 8 px a character and 16 px a line; 720p widescreen makes a
                        // pixel 0.75 virtual units across, so "aaa " is 24 wide.
                        Form form = new Form();
                        Label label = new Label(800, 450, 0, "");
                        label.Font = DefaultFont();
                        // Against a width of 50, "aaa bbb " measures 48 and fits, while adding
                        // "ccc" would reach 66, so the break comes before it.
                        label.Text.Chars = wrapped = Text.FormatText(new Text("aaa bbb ccc ddd"), label.Font, 50, null);
                        label.Text.HAlignment = TextHorizontalAlignment.Center;
                        label.Text.VAlignment = TextVerticalAlignment.Center;
                        form.Controls.Add(label);
                        // At scale 2 a line is 32 high: two bottom-aligned lines end at the bottom of the
                        // position's 1200-high rectangle, two centred ones stand around the position.
                        foreach (TextVerticalAlignment align in new TextVerticalAlignment[] { TextVerticalAlignment.Bottom, TextVerticalAlignment.Center })
                        {
                            Label scaled = new Label(100, 400, 0, align + "1\n" + align + "2");
                            scaled.Font = DefaultFont();
                            scaled.Scale = 2;
                            scaled.Text.VAlignment = align;
                            form.Controls.Add(scaled);
                        }
                        form.Show(ControlShowOptions.Immediate);
                        // Drops anything drawn before this form, so the list holds only the
                        // strings drawn after it is shown.
                        drawn.Clear();
                    }
                    return frame < 3 ? "" : null;
                });
            }
            finally { SpriteBatch.StringDrawn = null; }
            Assert.Equal("aaa bbb \nccc ddd", wrapped);
            // Centred both ways: the first line is 64 wide and the block 32 high, giving 800 − 32
            // and 450 − 16; the 56-wide second line starts at 800 − 28, one line lower.
            Assert.Contains(new KeyValuePair<string, Vector2>("aaa bbb ", new Vector2(800 - 32, 450 - 16)), drawn);
            Assert.Contains(new KeyValuePair<string, Vector2>("ccc ddd", new Vector2(800 - 28, 450)), drawn);
            Assert.Contains(new KeyValuePair<string, Vector2>("Bottom1", new Vector2(100, 1600 - 64)), drawn);
            Assert.Contains(new KeyValuePair<string, Vector2>("Bottom2", new Vector2(100, 1600 - 32)), drawn);
            // The two centred scale-2 lines, 64 high together, start 32 above the position.
            Assert.Contains(new KeyValuePair<string, Vector2>("Center1", new Vector2(100, 400 - 32)), drawn);
            Assert.Contains(new KeyValuePair<string, Vector2>("Center2", new Vector2(100, 400)), drawn);
        }

        [Theory]
        [InlineData("aaa bbb ccc", "aaa bbb \nccc")]
        [InlineData("aaaaaaaaaaa bbb", "aaaaaaaaaaa \nbbb")]
        [InlineData("aaa\nbbb ccc ddd", "aaa\nbbb ccc \nddd")]
        public void FormatTextBreaksBeforeTheWordThatOverflows(string chars, string expected)
        {
            string wrapped = null;
            // Against a width of 70, "aaa bbb " (64) fits and "ccc" would end at 88; a word wider
            // than the limit, such as the 96-wide "aaaaaaaaaaa ", stays whole on its line, and an
            // existing newline starts the count over.
            Play(frame =>
            {
                // Windows: 640x480 is the standard mode, where a font pixel is one virtual unit.
                if (frame == 2)
                    wrapped = Text.FormatText(new Text(chars), DefaultFont(), 70, null);
                return frame < 2 ? "" : null;
            }, false);
            Assert.Equal(expected, wrapped);
        }

        [Fact]
        public void MouseEventsGoToTheTopmostShownInputControl()
        {
            List<string> events = new List<string>();
            UIButton under = null, over = null, hidden = null;
            Play(frame =>
            {
                switch (frame)
                {
                    case 1:
                        Form form = new Form();
                        // under spans 100 to 300 by 100 to 200; over, added after it, spans 150 to
                        // 250 by 120 to 170 and so lies on top.
                        under = new UIButton(100, 100, 0, 200, 100, White, null);
                        over = new UIButton(150, 120, 0, 100, 50, White, null);
                        form.Controls.Add(under);
                        form.Controls.Add(over);
                        form.Show(ControlShowOptions.Immediate);
                        // hidden sits where over does and is shown itself, but its child form is
                        // never shown, and it receives no events.
                        Form child = new Form(form);
                        hidden = new UIButton(150, 120, 0, 100, 50, White, null);
                        child.Controls.Add(hidden);
                        hidden.Show(ControlShowOptions.Immediate);
                        foreach (UIButton b in new UIButton[] { under, over, hidden })
                        {
                            string n = b == under ? "under" : b == over ? "over" : "hidden";
                            b.MouseEnter += (s, e) => events.Add(n + " enter");
                            b.MouseLeave += (s, e) => events.Add(n + " leave");
                            b.MouseMove += (s, e) => events.Add(n + " move");
                            b.MouseDown += (s, e) => events.Add(n + " down");
                            b.MouseUp += (s, e) => events.Add(n + " up");
                            b.MouseClick += (s, e) => events.Add(n + " click");
                            b.MouseWheel += (s, e) => events.Add(n + " wheel " + e.ScollWheel);
                        }
                        MouseAt(10, 10, false); break;
                    case 2: MouseAt(110, 110, false); break;
                    case 3: MouseAt(200, 140, false); break;
                    case 4: MouseAt(200, 140, true, 120); break;
                    // The wheel value is absolute: it changes to 120 on frame 4 only, so one wheel
                    // event with 120 is raised, and its return to 0 on frame 7 happens over no
                    // control.
                    case 5: MouseAt(200, 140, false, 120); break;
                    case 6: MouseAt(500, 500, false, 120); break;
                    case 7: MouseAt(500, 500, false); break;
                }
                return frame < 8 ? "" : null;
            });
            // Only the topmost control under the mouse gets events: moving from under onto over
            // raises under leave before over enter, no move is raised on frames 4 and 5 where the
            // position stays the same, and the click follows the up on frame 5.
            Assert.Equal(new string[] {
                "under enter", "under move",
                "under leave", "over enter", "over move",
                "over down", "over wheel 120",
                "over up", "over click",
                "over leave" }, events);
            // The press on over also gave it focus.
            Assert.Same(over, InterfaceDevice.FocusedControl);
        }

        [Fact]
        public void FocusGoesOnlyToControlsThatTakeIt()
        {
            List<string> events = new List<string>();
            // No frames run here: ControlFocus and the focus events work on controls that were
            // never shown.
            UIButton first = new UIButton(), second = new UIButton();
            first.eventGainFocus += (s, e) => events.Add("first gain");
            first.eventLostFocus += (s, e) => events.Add("first lost");
            second.eventGainFocus += (s, e) => events.Add("second gain");
            InterfaceDevice.FocusedControl = null;
            try
            {
                InterfaceDevice.ControlFocus(first);
                // A checkbox does not take focus, so first keeps it.
                InterfaceDevice.ControlFocus(new Checkbox());
                Assert.Same(first, InterfaceDevice.FocusedControl);
                // While PreventFocusChange is set, ControlFocus leaves focus where it is and
                // raises no event.
                InterfaceDevice.PreventFocusChange = true;
                InterfaceDevice.ControlFocus(second);
                Assert.Same(first, InterfaceDevice.FocusedControl);
                InterfaceDevice.PreventFocusChange = false;
                // Moving focus raises lost on the old control before gain on the new one.
                InterfaceDevice.ControlFocus(second);
                Assert.Equal(new string[] { "first gain", "first lost", "second gain" }, events);
                Assert.False(first.Focused);
                Assert.True(second.Focused);
                // Passing null clears focus and the Focused flag of the control that had it.
                InterfaceDevice.ControlFocus(null);
                Assert.False(second.Focused);
                Assert.Null(InterfaceDevice.FocusedControl);
            }
            finally
            {
                InterfaceDevice.PreventFocusChange = false;
                InterfaceDevice.FocusedControl = null;
            }
        }

        [Fact]
        public void FadesAndHighlightFollowElapsedTime()
        {
            Control control = new Control();
            BrainTime time = new BrainTime();
            control.Show();
            // Highlight while the control is still fading in leaves it dehighlighted.
            control.Highlight();
            Assert.Equal(ControlStateHighlight.Dehilighted, control.StateHighlight);
            // The values fit a fade of 800 alpha a second from 0: 160 after 0.2 s, then capped at
            // 255 with the state Shown.
            control.Update(time, 0.2f);
            Assert.Equal(160f, control.Alpha, 3);
            Assert.Equal(ControlStateVisible.Showing, control.StateVisible);
            control.Update(time, 0.2f);
            Assert.Equal(255f, control.Alpha);
            Assert.Equal(ControlStateVisible.Shown, control.StateVisible);

            control.Highlight();
            // Highlighting moves 1200 a second: 120 after 0.1 s, then capped at 255 after 0.2 s
            // more.
            control.Update(time, 0.1f);
            Assert.Equal(120f, control.AlphaHighlight, 3);
            control.Update(time, 0.2f);
            Assert.Equal(ControlStateHighlight.Highlighted, control.StateHighlight);
            Assert.Equal(255f, control.AlphaHighlight);

            control.HideOnMaxAge = true;
            // By now 0.7 s have passed, so the next 0.05 s crosses MaxAge 0.72, starts hiding and
            // begins dehighlighting.
            control.MaxAge = 0.72f;
            control.Update(time, 0.05f);
            Assert.Equal(ControlStateVisible.Hiding, control.StateVisible);
            Assert.Equal(ControlStateHighlight.Dehighlighting, control.StateHighlight);
            // Dehighlighting uses the same 1200 a second: 255 − 60 after 0.05 s.
            Assert.Equal(195f, control.AlphaHighlight, 3);
            control.Update(time, 0.1f);
            // Alpha is still 255 when hiding starts and falls 80 in 0.1 s at 800 a second; the 0.3
            // s after would take it below zero, so it stops at 0 and the control is Hidden.
            Assert.Equal(175f, control.Alpha, 3);
            control.Update(time, 0.3f);
            Assert.Equal(ControlStateVisible.Hidden, control.StateVisible);
            Assert.Equal(0f, control.Alpha);
            Assert.Equal(ControlStateHighlight.Dehilighted, control.StateHighlight);
        }

        [Theory]
        [InlineData(true, true, 900f, 0.6f, 0.8f, 640, 360, 800f, 450f)]
        [InlineData(false, false, 1200f, 0.4f, 0.4f, 320, 240, 800f, 600f)]
        public void ScreenModeFollowsTheResolution(bool xbox360, bool widescreen, float virtualHeight, float scaleX, float scaleY, int px, int py, float vx, float vy)
        {
            // Starts opposite the expected mode, so the assert can only pass if the frame read the
            // mode.
            bool mode = !widescreen;
            Matrix scale = Matrix.Identity;
            Vector2 point = Vector2.Zero;
            // One frame is enough: the callback reads the mode, scale and a converted point, then
            // returns null.
            Play(frame =>
            {
                mode = InterfaceDevice.WidescreenMode;
                scale = InterfaceDevice.ScaleMatrix;
                point = InterfaceDevice.ConvertScreenToVirtual(px, py);
                return null;
            }, xbox360);
            Assert.Equal(widescreen, mode);
            Assert.Equal(virtualHeight, InterfaceDevice.VirtualHeight);
            Assert.Equal(scaleX, scale.M11, 4);
            Assert.Equal(scaleY, scale.M22, 4);
            // Both cases map the back buffer's centre, (640, 360) at 720p and (320, 240) at 640 by
            // 480, to x 800 and half the virtual height.
            Assert.Equal(new Vector2(vx, vy), point);
        }

        /// <summary>
        /// 720p widescreen centres the layout 320 units to the right, sprites as rectangles; the
        /// standard mode has no offset.
        /// </summary>
        [Fact]
        public void WidescreenOffsetMovesSpritesAndGoesInStandardMode()
        {
            Rectangle wideQuad = new Rectangle(), wideSprite = new Rectangle(), quad = new Rectangle(), sprite = new Rectangle();
            Play(frame =>
            {
                if (frame == 1)
                {
                    Form form = new Form();
                    form.Controls.Add(new UIButton(100, 200, 0, 60, 30, White, null));
                    // A picture with no texture is still drawn, which puts a second item, at y
                    // 300, in the list.
                    form.Controls.Add(new Picture(100, 300, 0, 60, 30, (Texture2D)null));
                    form.Show(ControlShowOptions.Immediate);
                }
                if (frame == 3)
                {
                    // Items are found by y, which the offset does not change; the mode switched
                    // off on frame 3 is read two frames later, on frame 5.
                    wideQuad = Items2D().Find(i => i.Rectangle.Y == 200).Rectangle;
                    wideSprite = Items2D().Find(i => i.Rectangle.Y == 300).Rectangle;
                    InterfaceDevice.WidescreenMode = false;
                }
                if (frame == 5)
                {
                    quad = Items2D().Find(i => i.Rectangle.Y == 200).Rectangle;
                    sprite = Items2D().Find(i => i.Rectangle.Y == 300).Rectangle;
                }
                return frame < 5 ? "" : null;
            });
            Assert.Equal(100 + 320, wideQuad.X);
            Assert.Equal(100 + 320, wideSprite.X);
            Assert.Equal(100, quad.X);
            Assert.Equal(100, sprite.X);
        }

        [Fact]
        public void ContainerSkinLoadsTheButtonBorder()
        {
            Texture2D border = null, white = null, container = null;
            Play(frame =>
            {
                border = Skins.ButtonSkin.Normal;
                white = GraphicDevice.WhiteTexture;
                // A new ContainerSkin's Normal texture is the same object the button skin uses.
                container = new ContainerSkin().Normal;
                return null;
            });
            Assert.NotSame(white, container);
            Assert.Same(border, container);
        }

        [Fact]
        public void TransitionScreenFillsWithItsColourUnflipped()
        {
            Brain2DRawRenderData fill = null;
            Play(frame =>
            {
                if (frame == 1)
                {
                    Form form = new Form();
                    UITrackBar bar = new UITrackBar(100, 100, White, White);
                    // The bar is drawn flipped from frame 1, yet the fill read on frame 3 has
                    // SpriteEffects.None.
                    bar.SpriteEffects = SpriteEffects.FlipHorizontally;
                    form.Controls.Add(bar);
                    form.Show(ControlShowOptions.Immediate);
                }
                if (frame == 2)
                {
                    // Hiding the bar at once leaves the transition screen's fill as the first 2D
                    // item on frame 3.
                    InterfaceDevice.Forms[0].Controls[0].HideImmediately();
                    TransitionScreen screen = new TransitionScreen(new Color(10, 20, 30), 0);
                    InterfaceDevice.Forms[0].Controls.Add(screen);
                    screen.Show(ControlShowOptions.Immediate);
                }
                if (frame == 3)
                    fill = Items2D()[0];
                return frame < 3 ? "" : null;
            });
            Assert.Same(GraphicDevice.WhiteTexture, fill.Texture);
            Assert.Equal(new Color(10, 20, 30, 255), fill.Color);
            Assert.Equal(SpriteEffects.None, fill.SpriteFX);
        }
    }
}
