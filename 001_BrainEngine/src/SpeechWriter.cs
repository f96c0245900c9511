/*
 * Collects typed text between BeginWriting and EndWriting from the input device's character event,
 * and blinks an underscore cursor by adding it to and taking it from the same text string in
 * Update. Because the cursor lives inside m_SpeechWritten, ShutBlinkCursor runs before each
 * keystroke is applied and before the text is saved, so the underscore is never kept as typed
 * text.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BrainEngine.BrainGraphics;
using BrainEngine.BrainEngine2;

namespace BrainEngine
{
    /// <summary>
    /// Speech writer is used inside the entity prefab.
    /// It is highly customized with multiple InputSystem/Language features
    /// </summary>
    public class SpeechWriter
    {
        #region Public
        #region Properties
        public bool WritingSpeech
        {
            get { return m_WritingSpeech; }
        }
        public string LastFullSentence
        {
            get { return m_LastFullSentence; }
        }
        /// <summary>
        /// When the cursor is showing, the next ShutBlinkCursor removes the last character of
        /// whatever was set here.
        /// </summary>
        public string SpeechWritten
        {
            get { return m_SpeechWritten; }
            set { m_SpeechWritten = value; }
        }
        #endregion

        /// <summary>
        /// At int.MaxValue there is no cap until a caller lowers it; MaxWidth is compared with
        /// SpriteFont.MeasureString widths, in pixels.
        /// </summary>
        public int MaxChars = int.MaxValue;
        public int MaxWidth = int.MaxValue;
        public bool UsesBlinkCursor = true;

        #region Methods
        /// <summary>
        /// Each call adds one more subscription to the event, so pair it with exactly one
        /// EndWriting.
        /// </summary>
        public void BeginWriting(SpriteFont font)
        {
            m_SpeechWritten = null;
            m_LastFullSentence = null;
            m_WritingSpeech = true;
            m_Font = font;
            BrainInput.BrainInputDevice.Singleton.eventCharEntered += Keyboard_eventCharEntered;
        }
        private void Keyboard_eventCharEntered(char character)
        {
            this.InputSystem_CharEntered((int)character);
        }
        private void InputSystem_CharEntered(int keyvalue)
        {
               ShutBlinkCursor();

            // Backspace deletes one character and returns, so it is never appended as text.
            if (keyvalue == (int)BrainVirtualKeys.Back)
            {
                if (m_SpeechWritten != null)
                    if (m_SpeechWritten.Length > 0)
                        m_SpeechWritten = m_SpeechWritten.Remove(m_SpeechWritten.Length - 1);
                return;
            }

            // With no text yet the caps are skipped. With MaxChars 3, "abc" has length 3, so a
            // fourth key is refused.
            if (m_SpeechWritten != null)
            {
                // The caps are tested on the text with the new character, so it never passes
                // MaxChars or MaxWidth.
                if (m_SpeechWritten.Length >= MaxChars)
                    return;

                //are we reaching our cap for our width?
                if (m_Font != null)
                    if (m_Font.MeasureString(m_SpeechWritten + (char)keyvalue).X > MaxWidth)
                        return;
            }

            // Only printable ASCII, from space (32) to '~' (126), is added; Enter, Tab and similar
            // keys are dropped. When the text is null, the first character becomes the whole
            // string.
            if (keyvalue >= 32 && keyvalue <= 126)
            {
                    m_SpeechWritten += (char)keyvalue;
            }
        }
        public void EndWriting()
        {
            ShutBlinkCursor();
            // Runs after ShutBlinkCursor, so LastFullSentence never ends with the cursor.
            m_LastFullSentence = m_SpeechWritten; m_WritingSpeech = false;
            BrainInput.BrainInputDevice.Singleton.eventCharEntered -= Keyboard_eventCharEntered;
        }
        #endregion

        /// <summary>
        /// Assumes the cursor underscore is the last character. Resetting the timer to BlinkTime
        /// gives the next hidden phase the full half second.
        /// </summary>
        private void ShutBlinkCursor()
        {
            if (UsesBlinkCursor == false)
                return;
            if (m_BlinkCursorOn == false)
                return;
            if (m_SpeechWritten == null)
                return;
            if (m_SpeechWritten.Length > 0)
                m_SpeechWritten = m_SpeechWritten.Remove(m_SpeechWritten.Length - 1);
            else
                m_SpeechWritten = "";
            m_BlinkCursorOn = false;
            m_CursorBlinkTimer = BlinkTime;
        }
        public void Update(BrainTime time)
        {

            if (m_WritingSpeech == false)
                return;
            UpdateSpeech(time);
            if (UsesBlinkCursor == false)
                return;
            // While hidden, the timer counts down from BlinkTime to 0, then the underscore is
            // added. While shown, it counts up to BlinkTime, then the underscore is removed, so
            // each phase lasts 0.5 s. The timer starts at 0, so the first Update after
            // BeginWriting shows the cursor at once.
            if (m_BlinkCursorOn == false)
            {
                m_CursorBlinkTimer -= (float)time.ElapsedGameTime.TotalSeconds;
                if (m_CursorBlinkTimer <= 0)
                {
                    m_BlinkCursorOn = true;
                    m_CursorBlinkTimer = 0;
                    if (m_SpeechWritten == null)
                    {
                        m_SpeechWritten = "_";
                        return;
                    }
                    if (m_SpeechWritten.Length == 0)
                        m_SpeechWritten = "_";
                    else
                        m_SpeechWritten = m_SpeechWritten + "_";
                    return;
                }
            }
            else
            {
                m_CursorBlinkTimer += (float)time.ElapsedGameTime.TotalSeconds;
                if (m_CursorBlinkTimer >= BlinkTime)
                {
                    ShutBlinkCursor();
                }
            }
        }
        private void UpdateSpeech(BrainTime time)
        {

        }
        #endregion

        #region Private
        #region Properties
        private bool m_WritingSpeech;
        private string m_LastFullSentence = null;
        private string m_SpeechWritten;
        #endregion

        #region Backspace
        float m_BackspaceDelay = 60;
        #endregion
        #region Blink Cursor
        const float BlinkTime = .5f;
        private float m_CursorBlinkTimer = 0;
        private bool m_CursorWasOnLastFrame;
        /// <summary>
        /// True exactly when the text's last character is the cursor; changing it from outside
        /// breaks that link.
        /// </summary>
        public bool m_BlinkCursorOn;
        #endregion

        private SpriteFont m_Font;
        
        #endregion
    }
}
