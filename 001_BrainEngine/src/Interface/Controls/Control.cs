/*
 * Base class for 2D interface elements. It holds a rectangle, a color, alpha values and blend
 * settings, and runs two small state machines: one fades the element in and out, the other fades a
 * separate highlight alpha. Show and Hide only choose a target state. The internal Update is
 * called each frame with the elapsed time; it advances alpha toward MaxAlpha or MinAlpha, ages the
 * element, then calls the overridable UpdateContents and the optional position animator. Draw
 * calls the overridable DrawContents, and subclasses render through the protected helpers, which
 * pass the shared blend settings to InterfaceDevice.DrawRectangle.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BrainEngine.Interface.Controls
{
    public enum ControlEffectID
    {
        Default,
        NoEffect,
        GuiHologram,
        TextOverlayMessage,
        TextOverlayMessageSequence,
        Crosshair,
        BarScanner,
        BarHelth,
        Grayscale
    }

    /// <summary>
    /// Shown and Hidden are resting states; Showing and Hiding are fades that UpdateVisible
    /// advances each frame until alpha reaches MaxAlpha or MinAlpha.
    /// </summary>
    public enum ControlStateVisible
    {
        Shown,
        Showing,
        Hiding,
        Hidden
    }

    /// <summary>
    /// Highlighting and Dehighlighting are fades of AlphaHighlight that UpdateHighlight finishes as
    /// Highlighted or Dehilighted.
    /// </summary>
    public enum ControlStateHighlight
    {
        Dehilighted,
        Highlighting,
        Dehighlighting,
        Highlighted
    }

    /// <summary>
    /// Only Immediate is treated specially by Show and Hide; Linear and Smooth both start the same
    /// per-frame fade in this class.
    /// </summary>
    public enum ControlShowOptions
    {
        Immediate,
        Linear,
        Smooth
    }

    public class Control
    {
        //Brain Interface based states
        public ControlStateVisible StateVisible = ControlStateVisible.Hidden;
        ControlEffectID m_EffectID = ControlEffectID.Default;

        public ControlEffectID EffectID
        {
            get { return m_EffectID; }
            set { m_EffectID = value; }
        }

        /// <summary>
        /// True both while the control is fading out and once it is fully hidden.
        /// </summary>
        public bool IsHiddenOrHiding
        {
            get
            {
                if (StateVisible == ControlStateVisible.Hidden) return true;
                if (StateVisible == ControlStateVisible.Hiding) return true;
                return false;
            }
        }

        /// <summary>
        /// True both while the control is fading in and once it is fully shown.
        /// </summary>
        public bool IsShownOrShowing
        {
            get
            {
                if (StateVisible == ControlStateVisible.Shown) return true;
                if (StateVisible == ControlStateVisible.Showing) return true;
                return false;
            }
        }

        /// <summary>
        /// Changed only by Highlight, DeHighlight and the fade logic in UpdateVisible and
        /// UpdateHighlight; there is no public setter.
        /// </summary>
        ControlStateHighlight m_StateHighlight = ControlStateHighlight.Dehilighted;

        public ControlStateHighlight StateHighlight
        {
            get { return m_StateHighlight; }
        }

        /// <summary>
        /// Optional; when set, Update advances it every frame after UpdateContents.
        /// </summary>
        protected ControlPositionAnimator m_PositionAnimator;

        public ControlPositionAnimator PositionAnimator
        {
            get { return m_PositionAnimator; }
            set { m_PositionAnimator = value; }
        }

        #region Input
        
        /// <summary>
        /// A plain flag; nothing in this class reads it.
        /// </summary>
        protected bool m_UsesInput = false;
        public bool UsesInput
        {
            get { return m_UsesInput; }
            set { m_UsesInput = value; }
        }

        #endregion

        #region Drawing
        
        protected Color m_Color = Color.White;

        public Color Color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// The highlight alpha is capped by the control's own alpha, so a highlight never shows
        /// brighter than the control during a fade: with Alpha 100 and AlphaHighlight 255 the
        /// result has alpha 100. The value is cast to byte, so it is expected to stay within 0 to
        /// 255.
        /// </summary>
        public Color HighlightFinalColor
        {
            get
            {
                float alpha = m_AlphaHighlight;

                if (alpha > m_Alpha) {
                    alpha = m_Alpha;
                }

                return new Color(Color.R, Color.G, Color.B, (byte)alpha);
            }
        }

        #endregion

        #region Positioning

        protected Vector4 m_AnimationOffsets;

        /// <summary>
        /// X and Y shift the hit area by a fraction of Width and Height, while Z and W scale its
        /// size. The default (0, 0, 1, 1) makes the hit area the whole rectangle. Only
        /// IsMouseInsideControl uses it.
        /// </summary>
        protected Vector4 mBoundaryBias = new Vector4(0.0f, 0.0f, 1.0f, 1.0f);

        public Vector4 BoundaryBias
        {
            get { return mBoundaryBias; }
            set { mBoundaryBias = value; }
        }

        public Vector4 AnimationOffsets
        {
            get { return m_AnimationOffsets; }
            set { m_AnimationOffsets = value; }
        }

        protected float m_X;
        protected float m_Y;
        protected float m_Width;
        protected float m_Height;

        /// <summary>
        /// Packs the rectangle as (X, Y, Width, Height); the setter reads Z as the width and W as
        /// the height.
        /// </summary>
        public Vector4 PositionSize
        {
            get
            {
                return new Vector4(X, Y, Width, Height);
            }
            set
            {
                m_X = value.X;
                m_Y = value.Y;
                m_Width = value.Z;
                m_Height = value.W;
            }
        }

        public Vector2 Position
        {
            get
            {
                return new Vector2(X, Y);
            }
            set
            {
                m_X = value.X;
                m_Y = value.Y;
            }
        }

        public float X
        {
            get
            {
                return m_X;
            }
            set
            {
                m_X = value;
            }
        }

        public float Y
        {
            get
            {
                return m_Y;
            }
            set
            {
                m_Y = value;
            }
        }

        public float Width
        {
            get
            {
                return m_Width;
            }
            set
            {
                m_Width = value;
            }
        }

        public float Height
        {
            get
            {
                return m_Height;
            }
            set
            {
                m_Height = value;
            }
        }

        public float Right
        {
            get
            {
                return m_X + m_Width;
            }
        }

        public float Bottom
        {
            get
            {
                return m_Y + m_Height;
            }
        }

        /// <summary>
        /// Horizontal center of the rectangle; for example, X 100 and Width 50 give 125.
        /// </summary>
        public float HorizontalMid
        {
            get
            {
                return m_X + m_Width / 2;
            }
        }

        public float VerticalMid
        {
            get
            {
                return m_Y + m_Height / 2;
            }
        }

        #endregion

        #region Enable

        protected bool m_Enabled = true;

        public bool Enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool Disabled
        {
            get
            {
                return !m_Enabled;
            }
        }

        #endregion

        #region Alpha
                
        /// <summary>
        /// Alpha values use the 0 to 255 scale, because they are cast to byte when colors are
        /// built. MinAlpha and MaxAlpha are the end points of the hide and show fades.
        /// </summary>
        protected float m_MaxAlpha = 255;
        protected float m_MinAlpha = 0;
        /// <summary>
        /// Starts at 0, which matches the initial Hidden state.
        /// </summary>
        protected float m_Alpha = 0;
        protected float m_AlphaHighlight = 0;

        public float MaxAlpha
        {
            get
            {
                return m_MaxAlpha;
            }
            set
            {
                m_MaxAlpha = value;
            }
        }

        public float MinAlpha
        {
            get
            {
                return m_MinAlpha;
            }
            set
            {
                m_MinAlpha = value;
            }
        }

        public float Alpha
        {
            get
            {
                return m_Alpha;
            }
            set
            {
                m_Alpha = value;
            }
        }

        public float AlphaHighlight
        {
            get
            {
                return m_AlphaHighlight;
            }
            set
            {
                m_AlphaHighlight = value;
            }
        }

        #endregion

        #region Alpha Blending

        /// <summary>
        /// These three settings are passed unchanged to every InterfaceDevice.DrawRectangle call
        /// made by the drawing helpers; the defaults give ordinary alpha blending.
        /// </summary>
        protected bool m_AlphaBlendEnable = true;
        protected Blend m_SourceBlend = Blend.SourceAlpha;
        protected Blend m_DestinationBlend = Blend.InverseSourceAlpha;

        public bool AlphaBlendEnable
        {
            get
            {
                return m_AlphaBlendEnable;
            }
            set
            {
                m_AlphaBlendEnable = value;
            }
        }

        public Blend SourceBlend
        {
            get
            {
                return m_SourceBlend;
            }
            set
            {
                m_SourceBlend = value;
            }
        }

        public Blend DestinationBlend
        {
            get
            {
                return m_DestinationBlend;
            }
            set
            {
                m_DestinationBlend = value;
            }
        }

        #endregion

        #region Focus

        protected bool m_ReceivesFocus = false;
        public bool ReceivesFocus
        {
            get
            {
                return m_ReceivesFocus;
            }
            set
            {
                m_ReceivesFocus = value;
            }
        }

        #endregion

        #region Scale

        protected Vector2 mScale = new Vector2(1.0f, 1.0f);

        public Vector2 Scale
        {
            get { return mScale; }
            set { mScale = value; }
        }
        #endregion

        #region Focus

        /// <summary>
        /// A plain flag; nothing in this class sets it, and the focus triggers below leave it
        /// unchanged.
        /// </summary>
        protected bool m_Focused = false;

        public bool Focused
        {
            get
            {
                return m_Focused;
            }
            set
            {
                m_Focused = value;
            }
        }

        #endregion

        #region MaxAge

        /// <summary>
        /// Age grows in every Update call in every visible state, and only the Age setter resets
        /// it. Once the control is Shown with HideOnMaxAge set and Age has reached MaxAge, it
        /// starts a normal fade-out.
        /// </summary>
        bool m_HideOnMaxAge = false;
        float m_MaxAge = 4;
        float m_Age = 0;

        public bool HideOnMaxAge
        {
            get
            {
                return m_HideOnMaxAge;
            }
            set
            {
                m_HideOnMaxAge = value;
            }
        }

        public float MaxAge
        {
            get
            {
                return m_MaxAge;
            }
            set
            {
                m_MaxAge = value;
            }
        }

        public float Age
        {
            get
            {
                return m_Age;
            }
            set
            {
                m_Age = value;
            }
        }

        #endregion

        #region Fade

        /// <summary>
        /// Alpha units per unit of elapsed_time: with 800 and an elapsed time of 0.1, the alpha
        /// moves by 80 per frame. The highlight fades at 1.5 times these rates.
        /// </summary>
        float m_FadeInSpeed = 800;
        float m_FadeOutSpeed = 800;

        public float FadeInSpeed
        {
            get
            {
                return m_FadeInSpeed;
            }
            set
            {
                m_FadeInSpeed = value;
            }
        }

        public float FadeOutSpeed
        {
            get
            {
                return m_FadeOutSpeed;
            }
            set
            {
                m_FadeOutSpeed = value;
            }
        }

        #endregion

        #region Font

        protected SpriteFont m_Font;

        public SpriteFont Font
        {
            get
            {
                return m_Font;
            }
            set
            {
                m_Font = value;
            }
        }

        #endregion

        #region Text

        protected Text m_Text;

        public Text Text
        {
            get
            {
                return m_Text;
            }
            set
            {
                m_Text = value;
            }
        }

        #endregion

        #region Tooltip

        protected string m_TooltipDescription;
        protected string m_TooltipName;

        public string TooltipDescription
        {
            get
            {
                return m_TooltipDescription;
            }
            set
            {
                m_TooltipDescription = value;
            }
        }

        public string TooltipName
        {
            get
            {
                return m_TooltipName;
            }
            set
            {
                m_TooltipName = value;
            }
        }

        #endregion

        #region SpriteEffects

        SpriteEffects mSpriteEffects = SpriteEffects.None;

        public SpriteEffects SpriteEffects
        {
            get { return mSpriteEffects; }
            set { mSpriteEffects = value; }
        }

        #endregion

        #region Constructors

        public Control()
        {
        }

        public virtual void Dispose()
        {
        }

        #endregion
                
        #region State Visible

        /// <summary>
        /// Does nothing if the control is already Shown. Immediate jumps to full alpha with no
        /// fade. Any other option only sets Showing and leaves the alpha as it is, so a call made
        /// during a fade-out reverses it from the current alpha.
        /// </summary>
        public virtual void Show(ControlShowOptions options)
        {
            if (StateVisible == ControlStateVisible.Shown) return;

            if (options == ControlShowOptions.Immediate)
            {
                StateVisible = ControlStateVisible.Shown;
                m_Alpha = MaxAlpha;
            }
            else
            {
                StateVisible = ControlStateVisible.Showing;
            }
        }

        public virtual void Show()
        {
            Show(ControlShowOptions.Linear);
        }

        /// <summary>
        /// Moves the control only when it is not already Shown, then starts a Linear fade-in; a
        /// Shown control keeps its position.
        /// </summary>
        public virtual void Show(float x, float y)
        {
            if (StateVisible == ControlStateVisible.Shown) return;

            m_X = x;
            m_Y = y;

            Show();
        }

        /// <summary>
        /// Has no effect on a control that is already Hiding, because Hide ignores that state.
        /// </summary>
        public virtual void HideImmediately()
        {
            Hide(ControlShowOptions.Immediate);
        }

        /// <summary>
        /// Calls made during a fade-out are ignored, so a Hiding fade always runs to its end. Every
        /// accepted call also starts a highlight fade-out through DeHighlight.
        /// </summary>
        public virtual void Hide(ControlShowOptions options)
        {
            if (StateVisible == ControlStateVisible.Hidden) return;

            if (StateVisible == ControlStateVisible.Hiding) return;

            if (options == ControlShowOptions.Immediate)
            {
                StateVisible = ControlStateVisible.Hidden;
                m_Alpha = m_MinAlpha;
            }
            else
            {
                StateVisible = ControlStateVisible.Hiding;
            }

            DeHighlight();
        }

        public virtual void Hide()
        {
            Hide(ControlShowOptions.Linear);
        }

        #endregion

        #region State Highlight

        /// <summary>
        /// Ignored unless the control is fully Shown, so a control that is still fading in or out
        /// cannot start a highlight.
        /// </summary>
        public virtual void Highlight()
        {
            if (StateVisible != ControlStateVisible.Shown) return;

            m_StateHighlight = ControlStateHighlight.Highlighting;
        }

        /// <summary>
        /// Not guarded by visibility; a call in any state starts fading AlphaHighlight toward zero,
        /// even from Dehilighted.
        /// </summary>
        public virtual void DeHighlight()
        {
            m_StateHighlight = ControlStateHighlight.Dehighlighting;
        }

        #endregion

        #region Update

        /// <summary>
        /// Use this function to update values such as Text strings.
        /// </summary>
        public virtual void UpdateContents(BrainTime time) 
        { 
        }

        /// <summary>
        /// Advances the visibility fade by one frame. Example: Showing with Alpha 0, MaxAlpha 255,
        /// FadeInSpeed 800 and elapsed 0.1 gives 80, 160, 240, then 320, which is clamped to 255,
        /// and the state becomes Shown.
        /// </summary>
        void UpdateVisible(float elapsed_time)
        {
            switch (StateVisible)
            {
                case ControlStateVisible.Shown:

                    // Uses a Linear Hide, so the control fades out over the following frames
                    // instead of vanishing.
                    if (HideOnMaxAge && m_Age >= MaxAge) {
                        Hide();
                    }
                    break;

                case ControlStateVisible.Showing:

                    Alpha = Alpha + elapsed_time * m_FadeInSpeed;

                    if (Alpha >= MaxAlpha) {

                        Alpha = MaxAlpha;
                        StateVisible = ControlStateVisible.Shown;
                    }
                    break;

                case ControlStateVisible.Hiding:

                    Alpha = Alpha - elapsed_time * m_FadeOutSpeed;

                    if (Alpha <= m_MinAlpha) {

                        Alpha = m_MinAlpha;
                        StateVisible = ControlStateVisible.Hidden;

                        // A finished fade-out also drops any highlight at once, rather than
                        // leaving it to UpdateHighlight.
                        AlphaHighlight = m_MinAlpha;
                        m_StateHighlight = ControlStateHighlight.Dehilighted;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fades AlphaHighlight at 1.5 times the normal speeds, for example 1200 per unit of
        /// elapsed time with the default 800. Fading in stops at MaxAlpha; fading out stops at 0,
        /// not at MinAlpha.
        /// </summary>
        void UpdateHighlight(float elapsed_time)
        {
            switch (m_StateHighlight)
            {
                case ControlStateHighlight.Highlighting:

                    AlphaHighlight = AlphaHighlight + elapsed_time * m_FadeInSpeed * 1.5f;

                    if (AlphaHighlight > MaxAlpha) {
                        AlphaHighlight = MaxAlpha;
                        m_StateHighlight = ControlStateHighlight.Highlighted;
                    }
                    break;

                case ControlStateHighlight.Dehighlighting:

                    AlphaHighlight = AlphaHighlight - elapsed_time * m_FadeOutSpeed * 1.5f;

                    if (AlphaHighlight < 0) {
                        AlphaHighlight = 0;
                        m_StateHighlight = ControlStateHighlight.Dehilighted;
                    }
                    break;
            }
        }

        /// <summary>
        /// Per-frame entry point. Visibility is updated before the highlight so that a Hide started
        /// by MaxAge, which calls DeHighlight, begins its highlight fade in the same frame.
        /// UpdateContents then sees the new states, and the frame is counted in EngineStatistics.
        /// </summary>
        internal void Update(BrainTime time, float elapsed_time)
        {            
            m_Age += elapsed_time;

            UpdateVisible(elapsed_time);

            UpdateHighlight(elapsed_time);

            UpdateContents(time);

            if (m_PositionAnimator != null) {
                m_PositionAnimator.Update(elapsed_time);
            }

            EngineStatistics.Control2DUpdateCalls++;
        }

        #endregion

        #region Draw
        
        public virtual void DrawContents()
        { 
        }

        /// <summary>
        /// Draws through the overridable DrawContents and counts the call; it does not check
        /// visibility or alpha itself.
        /// </summary>
        internal void Draw()
        {
            DrawContents();

            EngineStatistics.Control2DDrawCalls++;
        }

        /// <summary>
        /// Convenience form that tints the texture white with the given alpha, cast to byte.
        /// </summary>
        protected void DrawBordersAndMainArea(Texture2D texture, float alpha)
        {
            DrawBordersAndMainArea(texture, new Color(255, 255, 255, (byte)alpha));
        }

        /// <summary>
        /// Stretches the whole texture, UV 0 to 1 in both directions, over a rectangle at X, Y. The
        /// size comes from the arguments, not from the control's own Width and Height.
        /// </summary>
        protected void DrawQuad(Texture2D texture, Color color, float width, float height)
        {
            float xScale = 1;
            float yScale = 1;

            float xTile = 0;
            float yTile = 0;

            InterfaceDevice.DrawRectangle(
                X, Y, width, height,
                new Vector2(xTile, yTile),
                new Vector2(xTile + xScale, yTile),
                new Vector2(xTile, yTile + yScale),
                new Vector2(xTile + xScale, yTile + yScale),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);
        }

        /// <summary>
        /// Nine-slice drawing: the texture is cut into a 3 by 3 grid in UV space, each cell a third
        /// wide and tall. Corners keep the size of one cell in texels, edges stretch along one axis
        /// and the center along both. Example: a 96 by 96 texture on a 200 by 100 control gives 32
        /// by 32 corners, top and bottom edges 136 wide, side edges 36 tall and a 136 by 36 center.
        /// The middle pieces have a positive size only when Width and Height exceed twice the
        /// corner size.
        /// </summary>
        protected void DrawBordersAndMainArea(Texture2D texture, Color color)
        {
            float xTile = 0.33333334f;
            float yTile = 0.33333334f;

            float xBase = 0;
            float yBase = 0;

            float cornerWidth = texture.Width / 3f;
            float cornerHeight = texture.Height / 3f;

            // Upper Left
            xBase = 0f;
            yBase = 0f;
            InterfaceDevice.DrawRectangle(
                X, Y, cornerWidth, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Upper middle
            xBase = 0.33333334f;
            yBase = 0.0f;
            InterfaceDevice.DrawRectangle(
                X + cornerWidth, Y, Width - cornerWidth * 2, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Upper right 
            xBase = 0.6666667f;
            yBase = 0.0f;
            InterfaceDevice.DrawRectangle(
                X + Width - cornerWidth, Y, cornerWidth, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Left Middle
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0f;
            yBase = 0.33333334f;
            InterfaceDevice.DrawRectangle(
                X, Y + cornerHeight, cornerWidth, Height - cornerHeight * 2,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Middle
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0.33333334f;
            yBase = 0.33333334f;
            InterfaceDevice.DrawRectangle(
                X + cornerWidth, Y + cornerHeight, Width - cornerWidth * 2, Height - cornerHeight * 2,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Right middle
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0.6666667f;
            yBase = 0.33333334f;
            InterfaceDevice.DrawRectangle(
                X + Width - cornerWidth, Y + cornerHeight, cornerWidth, Height - cornerHeight * 2,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Bottom left
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0f;
            yBase = 0.6666667f;
            InterfaceDevice.DrawRectangle(
                X, Y + Height - cornerHeight, cornerWidth, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Bottom middle
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0.33333334f;
            yBase = 0.6666667f;
            InterfaceDevice.DrawRectangle(
                X + cornerWidth, Y + Height - cornerHeight, Width - cornerWidth * 2, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);

            // Bottom right
            xTile = 0.33333334f;
            yTile = 0.33333334f;

            xBase = 0.6666667f;
            yBase = 0.6666667f;
            InterfaceDevice.DrawRectangle(
                X + Width - cornerWidth, Y + Height - cornerHeight, cornerWidth, cornerHeight,
                new Vector2(xBase, yBase),
                new Vector2(xBase + xTile, yBase),
                new Vector2(xBase, yBase + yTile),
                new Vector2(xBase + xTile, yBase + yTile),
                color, color, color, color,
                texture,
                AlphaBlendEnable,
                SourceBlend,
                DestinationBlend);
        }

        #endregion

        #region Input

        /// <summary>
        /// Hook for subclasses that take mouse input; it does nothing here.
        /// </summary>
        public virtual void UpdateInput(MouseEventArgs e)
        { 
        }

        #endregion

        #region Events (Callbacks)

        #region FadeCompleted

        public event EventHandler FadeInCompleted;

        /// <summary>
        /// Like every Trigger_ method here, it raises the event with this control as the sender,
        /// ignores the sender argument, and does nothing when no handler is attached.
        /// </summary>
        public void Trigger_FadeInCompleted(object sender, System.EventArgs e)
        {
            if (FadeInCompleted != null)
            {
                FadeInCompleted(this, e);
            }
        }
        public event EventHandler FadeOutCompleted;

        public void Trigger_FadeOutCompleted(object sender, System.EventArgs e)
        {
            if (FadeOutCompleted != null)
            {
                FadeOutCompleted(this, e);
            }
        }
        #endregion

        // MouseClick
        public event MouseEventHandler MouseClick;

        public void Trigger_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClick != null)
            {
                MouseClick(this, e);
            }
        }

        // MouseDoubleClick
        public event MouseEventHandler MouseDoubleClick;
        
        public void Trigger_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MouseDoubleClick != null)
            {
                MouseDoubleClick(this, e);
            }
        }

        // MouseDown
        public event MouseEventHandler MouseDown;

        public void Trigger_MouseDown(object sender, MouseEventArgs e)
        {
            if (MouseDown != null)
            {
                MouseDown(this, e);
            }
        }

        // MouseEnter
        public event MouseEventHandler MouseEnter;

        public void Trigger_MouseEnter(object sender, MouseEventArgs e)
        {
            if (MouseEnter != null)
            {
                MouseEnter(this, e);
            }
        }

        // MouseLeave
        public event MouseEventHandler MouseLeave;

        public void Trigger_MouseLeave(object sender, MouseEventArgs e)
        {
            if (MouseLeave != null)
            {
                MouseLeave(this, e);
            }
        }

        // MouseMove
        public event MouseEventHandler MouseMove;

        public void Trigger_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                MouseMove(this, e);
            }
        }

        // MouseUp
        public event MouseEventHandler MouseUp;

        public void Trigger_MouseUp(object sender, MouseEventArgs e)
        {
            if (MouseUp != null)
            {
                MouseUp(this, e);
            }
        }

        // MouseWheel
        public event MouseEventHandler MouseWheel;

        public void Trigger_MouseWheel(object sender, MouseEventArgs e)
        {
            if (MouseWheel != null)
            {
                MouseWheel(this, e);
            }
        }

        /// <summary>
        /// Empty hooks for subclasses; nothing in this class calls them.
        /// </summary>
        public virtual void eventNewCharsEntered(char[] chars) 
        {
        }

        public virtual void OnMouseButtonDown(MouseEventArgs e)
        {
        }

        public virtual void OnMouseButtonUp(MouseEventArgs e)
        {
        }

        public virtual void OnMouseEnter(MouseEventArgs e)
        {
        }

        public virtual void OnMouseLeave(MouseEventArgs e)
        {
        }

        /// <summary>
        /// Raised only through Trigger_GainFocus and Trigger_LostFocus, which do not change the
        /// Focused flag.
        /// </summary>
        public event EventHandler eventGainFocus;

        public event EventHandler eventLostFocus;

        public void Trigger_GainFocus(object sender, EventArgs e)
        {
            if (eventGainFocus != null)
            {
                eventGainFocus(this, e);
            }
        }

        public void Trigger_LostFocus(object sender, EventArgs e)
        {
            if (eventLostFocus != null)
            {
                eventLostFocus(this, e);
            }
        }

        #endregion

        #region Control does not use mouse input

        /// <summary>
        /// Tests the point against the rectangle adjusted by BoundaryBias. Example: X 100, Width
        /// 200 and bias (0.1, 0, 0.8, 1) give a horizontal range of 120 to 280.
        /// </summary>
        public bool IsMouseInsideControl(Vector2 point)
        {
            bool isMouseInside = IsPointInside(
                point.X,
                point.Y,
                X + mBoundaryBias.X * Width,
                Y + mBoundaryBias.Y * Height,
                Width * mBoundaryBias.Z,
                Height * mBoundaryBias.W);

            return isMouseInside;
        }

        /// <summary>
        /// Always returns false; the overload that takes a point does the real test.
        /// </summary>
        public bool IsMouseInsideControl()
        {
            return false;
        }

        /// <summary>
        /// Inclusive on all four edges, so a point exactly at x + w counts as inside. A negative w
        /// or h leaves no point inside.
        /// </summary>
        public static bool IsPointInside(float px, float py, float x, float y, float w, float h)
        {
            if (px < x)
            {
                return false;
            }
            if (py < y)
            {
                return false;
            }
            if (px > x + w)
            {
                return false;
            }
            if (py > y + h)
            {
                return false;
            }

            return true;
        }

        #endregion
    }
}
