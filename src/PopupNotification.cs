/*
 * Modal message box with a body label, a title box and an OK button; its constructor registers the
 * single instance and starts hidden. ShowNotification sizes and reveals the box and, during play,
 * switches to the pause menu mode. HideNotification reverses those mode changes.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class PopupNotification : UIObject
    {
        public static PopupNotification instance = null;
        /// <summary>
        /// Stored only; this class never reads it back.
        /// </summary>
        public bool returnToMainMenu;

        public PopupNotification()
            : base(Vector2.Zero, Vector2.Zero, HAlign.Center, VAlign.Center, false, ContentType.Image, "boxsmall", new List<UIObject>
            {
                new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "", Label.Style.body),
                new UIObject(new Vector2(0, -40), new Vector2(300, 40), HAlign.Left, VAlign.Top, false, ContentType.Image, "titlebox", new List<UIObject>
                {
                    new Label(new Vector2(10, 0), HAlign.Left, VAlign.Center, "")
                }),
                new Button(Vector2.Zero, new Vector2(250, 65), HAlign.Center, VAlign.Center, UIID.ID.NotificationOkButton, "button", "buttonmouseover", "buttonpressed", new List<UIObject>
                {
                    new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "OK")
                })
            })
        {
            instance = this;
            hidden = true;
        }

        public void ShowNotification(string notificationTitle, string notification, bool returnToMainMenu)
        {
            ((Label)InnerElements[0]).SetText(notification);
            ((Label)(InnerElements[1].InnerElements[0])).SetText(notificationTitle);
            this.returnToMainMenu = returnToMainMenu;

            // The text must be set first so the body label's size reflects it. The box adds a
            // 60-pixel margin on each side, and the background follows from that size: a 900 x 300
            // label gives 1020 x 420 and "boxmedium".
            size = InnerElements[0].size + new Microsoft.Xna.Framework.Vector2(120, 120);
            if (size.Y > 500) { param = "box"; }
            else if (size.X > 950) { param = "boxmedium"; }
            else { param = "boxsmall"; }

            // Places the OK button 65 pixels past the box's half height, so a 420-tall box puts it
            // at 275.
            InnerElements[2].pos.Y = size.Y / 2 + 65;

            this.hidden = false;

            // Only on the HUD screen does the popup hide the on-screen prompt and pause play; on
            // other screens it just appears.
            if (ScreenManager.Instance.currentScreen == ScreenManager.Instance.HUD)
            {
                OnScreenPrompt.instance.hidden = true;
                LSystemGame.instance.uiMode = LSystemGame.UIMode.PauseMenu;
                LSystemGame.instance.shouldPauseSound = true;
            }
        }

        public void HideNotification()
        {
            this.hidden = true;

            // Mirrors ShowNotification by acting only on the HUD screen, restoring the prompt and
            // in-game mode.
            if (ScreenManager.Instance.currentScreen == ScreenManager.Instance.HUD)
            {
                OnScreenPrompt.instance.hidden = false;
                LSystemGame.instance.uiMode = LSystemGame.UIMode.InGame;
                LSystemGame.instance.shouldTrackNextMovement = false;
            }
        }

    }
}
