/*
 * Runs the 2D interface layer. It maps between backbuffer pixels and a virtual 1600-wide
 * coordinate space, dispatches mouse input and focus to form controls, and queues quads and text
 * into the renderer's per-tree buffers. Initialize must run first. Each frame, Update recomputes
 * the scale and offset, delivers mouse events to controls and then updates the forms.
 * FillRenderBuffer then selects a render tree and has every form draw; the Draw methods add pooled
 * render items to that tree's Geometry2D list and shift quads right by the widescreen offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using BrainEngine.Interface.Controls;
using BrainEngine.BrainGraphics;
using Microsoft.Xna.Framework;
namespace BrainEngine.Interface
{
    public static class InterfaceDevice
    {
        static char[] mCharCopyBuffer = new char[10000];
        /// <summary>
        /// This is the virtual space controls are laid out in. ConvertScreenToVirtual maps pixels
        /// into it, and SetResolution's scale matrix maps it back to pixels. The mode methods below
        /// change the height.
        /// </summary>
        public static float VirtualWidth = (float)1600;
        public static float VirtualHeight = (float)1200;
        /// <summary>
        /// These are reciprocal factors for ToWide and ToStandard. For example, 1200 × (1/1.2) =
        /// 1000, the non-HD widescreen VirtualHeight.
        /// </summary>
        public static float VirtualHeightToWide = 1.0f / 1.2f;
        public static float VirtualHeightToStandard = 1.2f;
        public static float VirtualHeightScaler = 1f;
        public static Matrix ViewMatrix = Matrix.Identity;
        public static Matrix ProjectionMatrix = Matrix.Identity;

        public static Vector2 ConvertScreenToVirtual(int position_x, int position_y)
        {
            return ConvertScreenToVirtual((float)position_x, (float)position_y);
        }
        /// <summary>
        /// Scales a pixel position by its fraction of the backbuffer. For example, with a 1280×720
        /// backbuffer in standard mode, (640, 360) gives fractions 0.5 and 0.5, which becomes
        /// virtual (800, 600). m_OffsetX plays no part in this mapping.
        /// </summary>
        public static Vector2 ConvertScreenToVirtual(float position_x, float position_y)
        {
            float fractionX = position_x / (float)GraphicDevice.PresentParameters.BackBufferWidth;
            float fractionY = position_y / (float)GraphicDevice.PresentParameters.BackBufferHeight;
            return new Vector2(fractionX * InterfaceDevice.VirtualWidth, fractionY * InterfaceDevice.VirtualHeight);
        }
        private static Effect m_Shader;


        /// <summary>
        /// Top-level forms get input and draw in list order. The list is null until Initialize, and
        /// Update checks for that before dispatching input.
        /// </summary>
        internal static List<Form> Forms = null;
        private static GraphicsDevice m_Direct3DDevice = null;
        private static Texture m_Texture = null;
        private static Texture m_WhiteTexture = null;
        private static Texture m_TextBackgroundTexture = null;
        static Microsoft.Xna.Framework.Game GameRef;
        public static Texture TextBackgroundTexture
        {
            get { return m_TextBackgroundTexture; }
        }
        /// <summary>
        /// FillRenderBuffer returns early while the device is null, and Update skips input while
        /// Forms is null. Both therefore wait on this call. It ends with SetResolution so
        /// ScaleMatrix is ready before the first Update.
        /// </summary>
        public static void Initialize(GraphicsDevice device, Microsoft.Xna.Framework.Game game)
        {
            m_Direct3DDevice = device;
            GameRef = game;
            Forms = new List<Form>(50);
            // The declaration shared by VertexStructure2D buffers is built once, here, from its
            // element list.
            VertexStructure2D.VertexDeclaration = new VertexDeclaration(m_Direct3DDevice, VertexStructure2D.Declaration);
            m_Shader = GraphicDevice.ShaderManager.GetShader(BrainEngine.BrainGraphics.ShaderList.TwoD).D3DEffect;
            m_Texture = GraphicDevice.LoadTextureFromFile("Content\\Textures\\Default.bmp");
            m_WhiteTexture = GraphicDevice.LoadTextureFromFile("Content\\Textures\\White.tga");
            m_TextBackgroundTexture = GraphicDevice.LoadTextureFromFile("Content\\Textures\\interface\\text_bg.png");

            SetResolution();

        }
        /// <summary>
        /// For example, 50 × (1/1.2) = 41.666…, which is rounded to one decimal as 41.7.
        /// </summary>
        public static float ToWide(float height)
        {
            height *= VirtualHeightToWide;
            height = (float)Math.Round(height, 1);
            return height;
        }
        /// <summary>
        /// Inverse of ToWide, with the same one-decimal rounding. For example, 100 × 1.2 = 120.0.
        /// </summary>
        public static float ToStandard(float height)
        {
            height *= VirtualHeightToStandard;
            height = (float)Math.Round(height, 1);
            return height;
        }
        /// <summary>
        /// Both branches fix the width at 1600 and set the same scaler; hdmode only picks a height
        /// of 900 over 1000. The new height reaches ScaleMatrix at the next SetResolution, which
        /// runs on every Update.
        /// </summary>
        public static void EnableWidescreenMode(bool hdmode)
        {
            VirtualWidth = 1600;
            //1600x900 16:9 aspect
            if (hdmode)
            {
                VirtualHeight = 900; //16:9 aspect
                VirtualHeightScaler = 0.833333f;
            }
            else
            {
                VirtualHeight = 1000;
                VirtualHeightScaler = 0.833333f;
            }
        }
        /// <summary>
        /// Restores the 1600×1200 space and a height scaler of 1.
        /// </summary>
        public static void EnableStandardMode()
        {
            VirtualWidth = 1600;
            VirtualHeight = 1200;
            VirtualHeightScaler = 1f;
        }
        /// <summary>
        /// The Draw methods index Geometry2D by mRenderTree, so form drawing must happen inside
        /// this window. The field is set to -1 once every form has drawn.
        /// </summary>
        static internal void FillRenderBuffer(int tree)
        {
            if (m_Direct3DDevice == null)
                return;
            mRenderTree = tree;
            for (int i = 0; i < Forms.Count; i++)
                Forms[i].Draw();
            mRenderTree = -1;
        }
        static Control m_FocusedControl = null;
        public static Control FocusedControl
        {
            get { return m_FocusedControl; }
            set { m_FocusedControl = value; }
        }
        /// <summary>
        /// Reads the mouse once a frame: its position in virtual units and the button edges since
        /// the last frame go to every input control of the shown forms, and the topmost of them
        /// under the mouse gets the mouse events; a left click focuses it.
        /// </summary>
        static void BeginInputUpdate()
        {
            MouseState mouse = Mouse.GetState();
            Vector2 position = ConvertScreenToVirtual(mouse.X, mouse.Y);
            // Left click and right click are release edges: the button was pressed last frame and
            // is released now. Holding a button down raises neither.
            MouseEventArgs e = new MouseEventArgs(position.X, position.Y,
                mouse.LeftButton == ButtonState.Released && m_LastMouse.LeftButton == ButtonState.Pressed,
                mouse.RightButton == ButtonState.Released && m_LastMouse.RightButton == ButtonState.Pressed);
            // This is the press edge. One press and release therefore yields one frame with Down
            // and a later frame with Up and Click.
            e.LeftButtonDown = mouse.LeftButton == ButtonState.Pressed && m_LastMouse.LeftButton == ButtonState.Released;
            e.LeftButtonUp = e.LeftClick;
            // The wheel change since last frame. When it is zero, the MouseWheel event below is
            // skipped.
            e.ScollWheel = mouse.ScrollWheelValue - m_LastMouse.ScrollWheelValue;
            bool moved = mouse.X != m_LastMouse.X || mouse.Y != m_LastMouse.Y;
            // The previous state is replaced only after every edge and delta above has been
            // computed from it.
            m_LastMouse = mouse;

            Control over = null;
            InputEvent(Forms, e, ref over);
            // When the topmost control changes, Leave goes to the old one before Enter reaches the
            // new one. Either may be null as the mouse moves onto or off empty space.
            if (over != m_MouseOverControl)
            {
                if (m_MouseOverControl != null) m_MouseOverControl.Trigger_MouseLeave(null, e);
                if (over != null) over.Trigger_MouseEnter(null, e);
                m_MouseOverControl = over;
            }
            if (over == null)
                return;
            if (moved) over.Trigger_MouseMove(null, e);
            if (e.LeftButtonDown) over.Trigger_MouseDown(null, e);
            if (e.LeftButtonUp)
            {
                over.Trigger_MouseUp(null, e);
                over.Trigger_MouseClick(null, e);
                // Focus changes only after MouseUp and MouseClick have run on the control.
                ControlFocus(over);
            }
            if (e.ScollWheel != 0) over.Trigger_MouseWheel(null, e);
        }
        /// <summary>
        /// While this is true, ControlFocus ignores every call, including calls with null, so focus
        /// stays where it is.
        /// </summary>
        public static bool PreventFocusChange = false;
        public static ComboBox ComboBoxOpen;
        /// <summary>
        /// The old control is told it lost focus before the new one gains it, so handlers never see
        /// two focused controls; passing null clears the flag, fires LostFocus and leaves no
        /// focused control.
        /// </summary>
        public static void ControlFocus(Control control)
        {
            if (PreventFocusChange == false)
            {
                if (control == null)
                {
                    if (m_FocusedControl != null)
                    {
                        m_FocusedControl.Trigger_LostFocus(null, new EventArgs());
                        m_FocusedControl.Focused = false;
                        m_FocusedControl = null;
                    }
                }
                else
                {
                    // A control that cannot receive focus leaves the current focus untouched.
                    // Focusing the already focused control again sends it LostFocus and then
                    // GainFocus.
                    if (control.ReceivesFocus == true)
                    {
                        if (m_FocusedControl != null)
                        {
                            m_FocusedControl.Trigger_LostFocus(null, new EventArgs());
                            m_FocusedControl.Focused = false;
                        }
                        m_FocusedControl = control;
                        m_FocusedControl.Focused = true;
                        m_FocusedControl.Trigger_GainFocus(null, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// m_ScaleMatrix maps virtual units to backbuffer pixels. m_OffsetX is the horizontal shift
        /// that the quad Draw methods add to x.
        /// </summary>
        static Matrix m_ScaleMatrix;
        static float m_OffsetX = 0;
        static float m_OffsetY = 0;

        public static Matrix ScaleMatrix
        {
            get { return m_ScaleMatrix; }
        }
        public static bool WidescreenMode
        {
            get { return BrainRoot.IsWidescreen; }
            set { BrainRoot.IsWidescreen = value; }
        }
        /// <summary>
        /// Example with widescreen on and a 1920×1080 backbuffer: the width becomes 1080 × 16/12 =
        /// 1440 and the offset (1600 − 1440)/2 = 80. The X scale is 1440/1600 = 0.9, and the Y
        /// scale is 1080/900 = 1.2 at the HD height. With widescreen off, the offset is 0 and the
        /// full width is used.
        /// </summary>
        static void SetResolution()
        {
            float pixelWidth = GraphicDevice.PresentParameters.BackBufferWidth;
            float pixelHeight = GraphicDevice.PresentParameters.BackBufferHeight;

            m_OffsetX = 0;
            if (WidescreenMode)
            {
                var aspectRatio = 16f / 12f;
                pixelWidth = pixelHeight * aspectRatio;
                m_OffsetX = (1600 - pixelWidth) / 2;
            }

            m_ScaleMatrix = Matrix.CreateScale(pixelWidth / InterfaceDevice.VirtualWidth, pixelHeight / InterfaceDevice.VirtualHeight, 1);
        }
        static public void Update(BrainTime time)
        {
            // Recomputed every frame, so a backbuffer or mode change applies on the next Update.
            SetResolution();

            if (Forms != null)
            {
                // Input for the frame is delivered before any form's Update runs.
                BeginInputUpdate();
                for (int i = 0; i < Forms.Count; i++)
                    Forms[i].Update(time);
            }
        }

        public static Texture2D CreateTexture(int width, int height, int numberLevels, TextureUsage usage, SurfaceFormat format)
        {
            Texture2D newtexture = new Texture2D(m_Direct3DDevice, width, height, numberLevels, usage, format);
            return newtexture;
        }
        /// <summary>
        /// Any exception during loading is swallowed and null is returned, so callers must handle
        /// null. The textured corner-color DrawRectangle skips a null texture.
        /// </summary>
        public static Texture2D LoadTexture(string image_file_name)
        {
            try
            {
                Texture2D newtexture = GraphicDevice.LoadTextureFromFile(image_file_name);
                return newtexture;
            }
            catch (System.Exception)
            {

            }
            return null;
        }
        #region Render functions
        /// <summary>
        /// Queues one quad into the current render tree with a single color, top_left_color. A zero
        /// alpha in that color, or a null texture, skips the draw.
        /// </summary>
        public static void DrawRectangle(float x, float y, float width, float height,
                                               Vector2 top_left_tex_coord,
                                               Vector2 top_right_tex_coord,
                                               Vector2 bottom_left_tex_coord,
                                               Vector2 bottom_right_tex_coord,
                                               Microsoft.Xna.Framework.Graphics.Color top_left_color,
                                               Microsoft.Xna.Framework.Graphics.Color top_right_color,
                                               Microsoft.Xna.Framework.Graphics.Color bottom_left_color,
                                               Microsoft.Xna.Framework.Graphics.Color bottom_right_color,
                                               Texture2D texture,
                                               bool alpha_blend_enable,
                                               Microsoft.Xna.Framework.Graphics.Blend source_blend,
                                               Microsoft.Xna.Framework.Graphics.Blend dest_blend)
        {
            if (DisableAllDrawing)
                return;
            if (texture == null)
                return;
            if (top_left_color.A == 0)
                return;
            // The item comes from the current tree's pool, is filled here, and is then added to
            // that same tree's Geometry2D list.
            Brain2DRawRenderData data = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            data.FX = ControlEffectID.NoEffect;
            data.SpriteFX = SpriteEffects.None;
            data.Type = Brain2DType.Quad;
            data.Color = top_left_color;
            data.Texture = texture;
            // The widescreen horizontal offset is applied here, as in DrawSprite.
            data.Rectangle = new Rectangle((int)(x + m_OffsetX), (int)y, (int)width, (int)height);
            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(data);
        }
        /// <summary>
        /// Same as the DrawRectangle above, except the quad is tagged with the Grayscale effect.
        /// </summary>
        public static void DrawRectangleGrayscale(float x, float y, float width, float height,
                                               Vector2 top_left_tex_coord,
                                               Vector2 top_right_tex_coord,
                                               Vector2 bottom_left_tex_coord,
                                               Vector2 bottom_right_tex_coord,
                                               Microsoft.Xna.Framework.Graphics.Color top_left_color,
                                               Microsoft.Xna.Framework.Graphics.Color top_right_color,
                                               Microsoft.Xna.Framework.Graphics.Color bottom_left_color,
                                               Microsoft.Xna.Framework.Graphics.Color bottom_right_color,
                                               Texture2D texture,
                                               bool alpha_blend_enable,
                                               Microsoft.Xna.Framework.Graphics.Blend source_blend,
                                               Microsoft.Xna.Framework.Graphics.Blend dest_blend)
        {
            if (DisableAllDrawing)
                return;
            if (texture == null)
                return;
            if (top_left_color.A == 0)
                return;
            Brain2DRawRenderData data = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            data.FX = ControlEffectID.Grayscale;
            data.SpriteFX = SpriteEffects.None;
            data.Type = Brain2DType.Quad;
            data.Color = top_left_color;
            data.Texture = texture;
            data.Rectangle = new Rectangle((int)(x + m_OffsetX), (int)y, (int)width, (int)height);
            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(data);
        }
        public static void DrawSprite(float x, float y, float width, float height,
                                               Texture2D texture,
                                               Microsoft.Xna.Framework.Graphics.Color color, ControlEffectID effect, SpriteEffects spritefx, Vector2 scale)
        {
            if (DisableAllDrawing)
                return;
            if (color.A == 0)
                return;
            // The scale grows or shrinks the quad about its centre. For example, width 100 at
            // scale.X 1.2 gives 120 wide with offsetx 10, moving the left edge 10 left. Scale.X
            // 0.5 gives 50 wide with offsetx −25, moving it 25 right.
            float scalewidth = width * scale.X;
            float offsetx = (scalewidth - width) / 2;

            float scaleheight = height * scale.Y;
            float offsety = (scaleheight - height) / 2;

            Brain2DRawRenderData data = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            data.FX = effect;
            data.Type = Brain2DType.Quad;
            data.Color = color;
            data.Texture = texture;
            data.Rectangle = new Rectangle((int)(x + -offsetx + m_OffsetX), (int)(y + -offsety), (int)scalewidth, (int)scaleheight);
            data.SpriteFX = spritefx;
            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(data);
        }
        /// <summary>
        /// Unscaled form: the rectangle sits at x plus the widescreen offset, with no centring.
        /// </summary>
        public static void DrawSprite(float x, float y, float width, float height,
                                               Texture2D texture,
                                               Microsoft.Xna.Framework.Graphics.Color color, ControlEffectID effect, SpriteEffects spritefx)
        {
            if (DisableAllDrawing)
                return;
            if (color.A == 0)
                return;


            Brain2DRawRenderData data = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            data.FX = effect;
            data.Type = Brain2DType.Quad;
            data.Color = color;
            data.Texture = texture;
            data.Rectangle = new Rectangle((int)(x + m_OffsetX), (int)y, (int)width, (int)height);
            data.SpriteFX = spritefx;
            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(data);
        }
        /// <summary>
        /// alpha is on the 0–255 byte scale and becomes the alpha of a white tint. It is truncated,
        /// so 127.9 gives 127, and zero skips the draw.
        /// </summary>
        public static void DrawRectangle(float x, float y, float width, float height,
                                          Texture2D texture,
                                          bool alpha_blend_enable,
                                          Microsoft.Xna.Framework.Graphics.Blend source_blend,
                                          Microsoft.Xna.Framework.Graphics.Blend dest_blend, float alpha)
        {
            if (DisableAllDrawing)
                return;
            if (alpha == 0)
                return;

            Brain2DRawRenderData rect = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            rect.FX = ControlEffectID.NoEffect;
            rect.SpriteFX = SpriteEffects.None;
            rect.Type = Brain2DType.Quad;
            rect.Color = new Microsoft.Xna.Framework.Graphics.Color(255, 255, 255, (byte)alpha);
            rect.Texture = texture;
            rect.Rectangle = new Rectangle((int)(x + m_OffsetX), (int)y, (int)width, (int)height);

            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(rect);
        }
        /// <summary>
        /// Draws a solid fill: the renderer's white texture tinted by top_left_color.
        /// </summary>
        public static void DrawRectangle(float x, float y, float width, float height,
                                                Microsoft.Xna.Framework.Graphics.Color top_left_color,
                                                Microsoft.Xna.Framework.Graphics.Color top_right_color,
                                                Microsoft.Xna.Framework.Graphics.Color bottom_left_color,
                                                Microsoft.Xna.Framework.Graphics.Color bottom_right_color,
                                                bool alpha_blend_enable,
                                                Microsoft.Xna.Framework.Graphics.Blend source_blend,
                                                Microsoft.Xna.Framework.Graphics.Blend dest_blend)
        {
            if (DisableAllDrawing)
                return;
            if (top_left_color.A == 0)
                return;

            Brain2DRawRenderData rect = Brain2DRenderTree.GetNewPoolItem(mRenderTree);

            rect.FX = ControlEffectID.NoEffect;
            rect.SpriteFX = SpriteEffects.None;
            rect.Type = Brain2DType.Quad;
            rect.Color = top_left_color;
            rect.Texture = GraphicDevice.WhiteTexture;
            rect.Rectangle = new Rectangle((int)(x + m_OffsetX), (int)y, (int)width, (int)height);

            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(rect);
        }
        public static bool DisableAllDrawing = false;
        public static bool DisableTextDrawing = false;
        public static bool DisablePhotoDrawing = false;
        /// <summary>
        /// The render tree that the Draw methods append to, set by FillRenderBuffer for the
        /// duration of the form draws.
        /// </summary>
        static int mRenderTree;
        /// <summary>
        /// Text comes from TextBuild when it is set, otherwise from Chars. Nothing is queued when
        /// that source is empty, when Chars is null, or when alpha is zero. alpha replaces the
        /// color's own alpha on the 0–255 scale.
        /// </summary>
        public static void DrawText(Text text,
                                             Microsoft.Xna.Framework.Graphics.SpriteFont font,
                                             Microsoft.Xna.Framework.Graphics.Color color, float alpha)
        {
            if (DisableAllDrawing)
                return;
            if (text.TextBuild != null)
            {
                if (text.TextBuild.Length == 0)
                    return;
            }
            else
            {
                if (text.Chars == null)
                    return;
                if (text.Chars.Length == 0)
                    return;
            }
            if (alpha == 0)
                return;
            color = new Microsoft.Xna.Framework.Graphics.Color(color.R, color.G, color.B, (byte)alpha);
            Brain2DRawRenderData rect = Brain2DRenderTree.GetNewPoolItem(mRenderTree);
            rect.FX = ControlEffectID.NoEffect;
            rect.Type = Brain2DType.Text;
            rect.Color = color;
            rect.Font = font;
            // The pooled item's builder is emptied first, so the new text is not appended after
            // leftover text.
            if (rect.FinalText.Length > 0)
                rect.FinalText.Remove(0, rect.FinalText.Length);
            if (text.TextBuild != null)
            {
                // Going past Capacity only logs a message. The append still goes ahead and the
                // builder grows.
                if (text.TextBuild.Length > rect.FinalText.Capacity)
                {
                    Console.WriteLine("Tect poool needs larger {0}", text.TextBuild.Length.ToString());
                }
                for (int i = 0; i < text.TextBuild.Length; i++)
                    rect.FinalText.Append(text.TextBuild[i]);
            }
            else
            {
                if (text.Chars.Length > rect.FinalText.Capacity)
                {
                    Console.WriteLine("Tect poool needs larger {0}", text.Chars.Length.ToString());
                }
                rect.FinalText.Append(text.Chars);
            }
            rect.HAlign = text.HAlignment;
            rect.VAlign = text.VAlignment;
            // The position is copied as given, without the widescreen offset that the quad methods
            // add.
            rect.Position = new Vector2(text.Position.X, text.Position.Y);
            rect.Texture = GraphicDevice.WhiteTexture;
            rect.ScaleFactor = text.ScaleFactor;

            GraphicDevice.Renderer.RenderBuffers.Geometry2D[mRenderTree].Items.Add(rect);
        }
        #endregion Render functions
        #region InputEvent
        /// <summary>
        /// m_LastMouse holds last frame's mouse state, used for button edges and the wheel delta.
        /// m_MouseOverControl is the control that last received MouseEnter.
        /// </summary>
        static MouseState m_LastMouse;
        static Control m_MouseOverControl;
        /// <summary>
        /// Hands the frame's mouse to the shown, enabled input controls of these forms and their
        /// child forms, in drawing order, so the last one hit is the topmost.
        /// </summary>
        static void InputEvent(List<Form> forms, MouseEventArgs e, ref Control over)
        {
            for (int i = 0; i < forms.Count; i++)
            {
                // A hidden or disabled form is skipped together with all its child forms, because
                // the recursion below is never reached for it.
                if (!forms[i].CalledShow || !forms[i].Enabled) continue;
                for (int c = 0; c < forms[i].Controls.Count; c++)
                {
                    Control control = forms[i].Controls[c];
                    if (!control.UsesInput || control.Disabled || control.StateVisible != ControlStateVisible.Shown) continue;
                    // Every eligible control gets UpdateInput whether or not the mouse is over it.
                    // The hit test follows, and a later hit overwrites an earlier one.
                    control.UpdateInput(e);
                    if (control.IsMouseInsideControl(new Vector2(e.X, e.Y))) over = control;
                }
                // Child forms are visited after their parent's own controls, so a hit in a child
                // wins over the parent.
                InputEvent(forms[i].Containers, e, ref over);
            }
        }
        #endregion
    }
}
