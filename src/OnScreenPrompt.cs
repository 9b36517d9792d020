/*
 * Shows a centred, big-style text label at (0, 440). It starts hidden and stores itself in the
 * static instance, so the most recently constructed prompt is the one reachable globally.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    class OnScreenPrompt : Label
    {
        public static OnScreenPrompt instance;

        public OnScreenPrompt()
            : base(new Vector2(0.0f, 440.0f), UIObject.HAlign.Center, UIObject.VAlign.Center, "", Style.big)
        {
            //set instance to this
            instance = this;
            //hide
            hidden = true;
        }

        /// <summary>
        /// Only the text changes here, and the hidden flag is left untouched.
        /// </summary>
        public void setPrompt(String prompt)
        {
            SetText(prompt);
        }
    }
}
