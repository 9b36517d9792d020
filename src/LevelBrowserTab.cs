/*
 * A tab button in the level browser that switches the browser's mode when clicked. Before the
 * normal button handling it picks its textures: the tab matching LevelBrowser's current mode uses
 * the selected texture in every state, the others use the empty, hover and pressed ones. Its text
 * is a centred child Label.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class LevelBrowserTab : Button
    {
        const string REGULAR_TEX = "empty";
        const string MOUSE_OVER_TEX = "tabmouseover";
        const string PRESSED_TEX = "tabpressed";
        const string SELECTED_TEX = "tab";

        public LevelBrowser.Mode mode;

        /// <summary>
        /// Uses UIID None, since its overridden DoAction does not read the ID.
        /// </summary>
        public LevelBrowserTab(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign,
            String text, LevelBrowser.Mode mode)
            : base(pos, size, hAlign, vAlign, UIID.ID.None, REGULAR_TEX, MOUSE_OVER_TEX, PRESSED_TEX,
            new List<UIObject>() { new Label(Vector2.Zero, HAlign.Center, VAlign.Center, text) })
        {
            this.mode = mode;
        }

        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            if (mode == LevelBrowser.Instance.mode)
            {
                this.mouseOverImageID = SELECTED_TEX;
                this.regularImageID = SELECTED_TEX;
                this.clickImageID = SELECTED_TEX;
            }
            else
            {
                this.mouseOverImageID = MOUSE_OVER_TEX;
                this.regularImageID = REGULAR_TEX;
                this.clickImageID = PRESSED_TEX;
            }

            // Runs after the textures are chosen, so the base handler shows the right image this
            // frame.
            base.OnMouseOver(mouseState, lastMouseState, isMouseOver);
        }

        public override void DoAction()
        {
            LevelBrowser.Instance.InitMode(mode);
        }
    }
}
