/*
 * Shows a chat entry line and a short, fading message log at the bottom centre of the screen. The
 * constructor registers itself as the static Instance, which the static WriteLine and Clear use;
 * with no instance they leave the UI alone. WriteLine pushes older lines up by one entry height
 * and keeps at most five, each with a lifetime held in a list parallel to the log's children.
 * Update counts those lifetimes down, fades and removes lines, and gives the textbox focus only
 * while the entry line is shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class ChatArea : UIObject
    {
        const int ENTRY_HEIGHT = 40,
            ENTRY_WIDTH = 500;
        const float ENTRY_LIFE_TIME = 7.5f;
        const int MAX_MESSAGES = 5;

        public static ChatArea Instance;

        Textbox textBox;

        public bool justActivated;
        public UIObject textEntryArea, logArea;

        /// <summary>
        /// Seconds left for each log line, index-aligned with logArea.InnerElements; every add or
        /// remove must touch both lists.
        /// </summary>
        List<float> lifetimes;

        public ChatArea()
            : base(new Vector2(0, -65), new Vector2(800, 50), HAlign.Center, VAlign.Bottom, false, ContentType.Structural, "")
        {
            Instance = this;

            InnerElements = new List<UIObject>();

            textEntryArea = new UIObject(Vector2.Zero, Vector2.Zero, HAlign.Fill, VAlign.Fill, false, ContentType.Structural, "");
            textEntryArea.InnerElements = new List<UIObject>()
            {
                new Label(Vector2.Zero, HAlign.Left, VAlign.Center, "Chat:", Label.Style.Chat)
            };

            textBox = new Textbox(new Vector2(0, 0), new Vector2(0, 0), HAlign.Fill, VAlign.Fill, 10, HAlign.Left, true, false, true, 42, UIID.ID.ChatTextbox);
            textEntryArea.InnerElements.Add(new UIObject(new Vector2(80, 0), new Vector2(0, 0), HAlign.Fill, VAlign.Fill, false, ContentType.Image, "textboxwide", new List<UIObject>()
            {
                textBox
            }));

            textEntryArea.hidden = true;

            InnerElements.Add(textEntryArea);

            lifetimes = new List<float>();
            logArea = new UIObject(Vector2.Zero, Vector2.Zero, HAlign.Left, VAlign.Top, false, ContentType.Structural, "");

            InnerElements.Add(logArea);
        }

        /// <summary>
        /// Shows the entry line; justActivated stays true until the end of the next Update.
        /// </summary>
        public void ActivateChatbox()
        {
            textEntryArea.hidden = false;
            justActivated = true;
        }

        public static void WriteLine(String line)
        {
            if (Instance != null)
            {
                foreach (UIObject e in Instance.logArea.InnerElements)
                {
                    e.pos.Y -= ENTRY_HEIGHT;
                }

                // At five lines the oldest, at index 0, is dropped before the new line is appended
                // at offset zero, the bottom of the log.
                if (Instance.logArea.InnerElements.Count == MAX_MESSAGES)
                {
                    Instance.logArea.InnerElements.RemoveAt(0);
                    Instance.lifetimes.RemoveAt(0);
                }

                Instance.logArea.InnerElements.Add(new UIObject(
                Vector2.Zero, new Vector2(ENTRY_WIDTH, ENTRY_HEIGHT), HAlign.Left, VAlign.Center, false, ContentType.Structural, "", new List<UIObject>()
                {
                    new Label(new Vector2(0, 0), HAlign.Left, VAlign.Center, line, Label.Style.Chat)
                }));

                Instance.lifetimes.Add(ENTRY_LIFE_TIME);
            }
        }

        public static void Clear()
        {
            if (Instance != null)
            {
                Instance.lifetimes.Clear();
                Instance.logArea.InnerElements.Clear();
                Instance.textEntryArea.hidden = true;
            }

            // The chatting flag is cleared even when no instance exists.
            LSystemGame.instance.chatting = false;
        }

        public override void Update(float deltaT)
        {
            if (textEntryArea.hidden)
            {
                textBox.hasFocus = false;
            }
            else
            {
                textBox.hasFocus = true;
            }

            base.Update(deltaT);

            // Cleared only after base.Update, so anything run during it still sees that the chat
            // was just opened.
            justActivated = false;

            for (int i = 0; i < lifetimes.Count; i++)
            {
                lifetimes[i] -= deltaT;

                if (lifetimes[i] <= 0)
                {
                    // Removing at i and then stepping i back keeps the following entry from being
                    // skipped.
                    lifetimes.RemoveAt(i);
                    logArea.InnerElements.RemoveAt(i);

                    i--;
                }
                else
                {
                    // Opacity stays at 1 for the first half of the 7.5 s lifetime and then falls
                    // linearly: with 1.875 s left it is 1.875 / 7.5 * 2 = 0.5.
                    logArea.InnerElements[i].opacity = Math.Min(1f, lifetimes[i] / ENTRY_LIFE_TIME * 2);
                }
            }
        }

    }
}
