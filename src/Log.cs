/*
 * Shows up to six short HUD messages, each a label that stays fully visible for the first half of
 * its five-second life, fades out over the second half and is then removed. WriteLine goes through
 * the static instance that the constructor sets, so it does nothing until a Log has been built.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    /// <summary>
    /// Short game messages in the top right corner of the HUD that fade away
    /// </summary>
    public class Log : UIObject
    {
        const int ENTRY_HEIGHT = 32;
        const float ENTRY_LIFE_TIME = 5f;
        const int MAX_MESSAGES = 6;

        static Log instance;

        List<float> lifetimes = new List<float>();

        public Log()
            : base(new Vector2(-20, 20), new Vector2(600, ENTRY_HEIGHT * MAX_MESSAGES), HAlign.Right, VAlign.Top, false, ContentType.Structural, "")
        {
            instance = this;
        }

        public static void WriteLine(string line)
        {
            if (instance != null)
            {
                // When the panel is full, the oldest label and its lifetime are dropped together,
                // so the two lists stay index-aligned.
                if (instance.InnerElements.Count == MAX_MESSAGES)
                {
                    instance.InnerElements.RemoveAt(0);
                    instance.lifetimes.RemoveAt(0);
                }

                instance.InnerElements.Add(new Label(Vector2.Zero, HAlign.Right, VAlign.Top, line, Label.Style.Log));
                instance.lifetimes.Add(ENTRY_LIFE_TIME);
            }
        }

        public override void Update(float deltaT)
        {
            for (int i = 0; i < lifetimes.Count; i++)
            {
                lifetimes[i] -= deltaT;

                if (lifetimes[i] <= 0)
                {
                    lifetimes.RemoveAt(i);
                    InnerElements.RemoveAt(i);
                    // Step back so the entry that shifted into slot i is not skipped.
                    i--;
                }
                else
                {
                    // Opacity stays at 1 for the first half of the life, then falls linearly: with
                    // 1 s left, 1 / 5 × 2 = 0.4.
                    InnerElements[i].opacity = Math.Min(1f, lifetimes[i] / ENTRY_LIFE_TIME * 2);
                    InnerElements[i].pos.Y = i * ENTRY_HEIGHT;
                }
            }
        }
    }
}
