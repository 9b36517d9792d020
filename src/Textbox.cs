/*
 * Edits a single line of text from the keyboard, shown through the label at InnerElements[0] with
 * a blinking caret drawn after it. Update polls the keyboard each frame and compares it with the
 * previous frame's state, so each key acts once when it goes down. It only edits while hasFocus is
 * set. The nickname variant loads and writes Settings.Instance.MULTIPLAYER_NICKNAME and takes
 * focus from clicks in OnMouseOver. The sendsOnEnter variant hands the line to NetworkManager on
 * Enter and closes the chat entry.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// A line of typed text: the multiplayer nickname (focused by clicking) and the chat line (focused by ChatArea)
    /// </summary>
    public class Textbox : UIObject
    {
        public bool hasFocus;

        UIID.ID ID;
        bool allowSpaces, sendsOnEnter;
        int maxLength;
        string text = "";
        /// <summary>
        /// Grows by deltaT on every Update, focused or not, and only drives the caret blink.
        /// </summary>
        float time;
        /// <summary>
        /// Stored every frame even without focus, so a key already held when focus arrives is not
        /// typed.
        /// </summary>
        KeyboardState lastKeyboardState;

        public Textbox(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign, int textOffset, HAlign textAlign,
            bool allowSpaces, bool drawsBackground, bool sendsOnEnter, int maxLength, UIID.ID ID)
            : base(pos, size, hAlign, vAlign, true, drawsBackground ? ContentType.Image : ContentType.Structural, "textbox")
        {
            this.ID = ID;
            this.allowSpaces = allowSpaces;
            this.sendsOnEnter = sendsOnEnter;
            this.maxLength = maxLength;

            InnerElements.Add(new Label(new Vector2(textOffset, 0), textAlign, VAlign.Center, "", sendsOnEnter ? Label.Style.Chat : Label.Style.body));

            Init();
        }

        public override void Init()
        {
            if (ID == UIID.ID.NicknameTextbox)
            {
                text = Settings.Instance.MULTIPLAYER_NICKNAME;
                ((Label)InnerElements[0]).SetText(text);
            }
        }

        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            // Only a fresh press counts: clicking outside the box drops its focus, and clicking
            // inside takes it.
            if (ID == UIID.ID.NicknameTextbox && mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released)
            {
                hasFocus = isMouseOver;
            }
        }

        public override void Update(float deltaT)
        {
            KeyboardState keyboardState = Keyboard.GetState();
            time += deltaT;

            if (hasFocus)
            {
                bool shift = keyboardState.IsKeyDown(Keys.LeftShift) || keyboardState.IsKeyDown(Keys.RightShift);

                foreach (Keys key in keyboardState.GetPressedKeys())
                {
                    if (lastKeyboardState.IsKeyDown(key))
                    {
                        continue;
                    }

                    if (key == Keys.Back && text.Length > 0)
                    {
                        text = text.Substring(0, text.Length - 1);
                    }
                    else if (key == Keys.Enter && sendsOnEnter && !ChatArea.Instance.justActivated)
                    {
                        // Reached for Enter only when the chat area is not justActivated.
                        // Whitespace-only lines are not sent, but the box is still cleared and
                        // closed.
                        if (text.Trim() != "")
                        {
                            NetworkManager.Instance.SendChatMessage(text);
                        }

                        text = "";
                        ChatArea.Instance.textEntryArea.hidden = true;
                        LSystemGame.instance.chatting = false;
                    }
                    else if (key == Keys.Enter)
                    {
                        // Enter on the nickname box drops focus. On the chat box while
                        // justActivated, it keeps focus, so that Enter is swallowed.
                        hasFocus = sendsOnEnter;
                    }
                    else if (text.Length < maxLength)
                    {
                        // Once text reaches maxLength, keys other than Back and Enter are ignored.
                        text += Utility.ConvertKeyToChar(key, allowSpaces, shift);
                    }
                }

                if (ID == UIID.ID.NicknameTextbox)
                {
                    // Written on every focused frame, so the setting follows each edit with no
                    // confirm step.
                    Settings.Instance.MULTIPLAYER_NICKNAME = text;
                }

                ((Label)InnerElements[0]).SetText(text);
            }

            lastKeyboardState = keyboardState;
            base.Update(deltaT);
        }

        public override void Draw(SpriteBatch sb, Vector2 origin, Vector2 containerSize, float scale, float cumulativeOpacity)
        {
            base.Draw(sb, origin, containerSize, scale, cumulativeOpacity);

            UIObject label = InnerElements[0];
            // The caret is visible in the first half of each second of time: at 3.2 it shows, at
            // 3.7 it is hidden.
            if (hasFocus && !hidden && time % 1 < 0.5f)
            {
                // Uses the label's topLeft and scaledSize set by base.Draw just above, so the
                // caret sits at the label's right edge in this frame's layout.
                Vector2 caretSize = label.font.MeasureString("|") * scale;
                sb.DrawString(label.font, "|", new Vector2(label.topLeft.X + label.scaledSize.X, label.topLeft.Y + (label.scaledSize.Y - caretSize.Y) / 2),
                    label.color, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }
        }
    }
}
