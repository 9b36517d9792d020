namespace LSystemSpace
{
    public class PopupNotification : UIObject
    {
        public static PopupNotification instance = null;
        public bool returnToMainMenu;

        public void ShowNotification(string notificationTitle, string notification, bool returnToMainMenu)
        {
            ((Label)InnerElements[0]).SetText(notification);
            ((Label)(InnerElements[1].InnerElements[0])).SetText(notificationTitle);
            this.returnToMainMenu = returnToMainMenu;

            size = InnerElements[0].size + new Microsoft.Xna.Framework.Vector2(120, 120);
            if (size.Y > 500) { param = "box"; }
            else if (size.X > 950) { param = "boxmedium"; }
            else { param = "boxsmall"; }

            InnerElements[2].pos.Y = size.Y / 2 + 65;

            this.hidden = false;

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

            if (ScreenManager.Instance.currentScreen == ScreenManager.Instance.HUD)
            {
                OnScreenPrompt.instance.hidden = false;
                LSystemGame.instance.uiMode = LSystemGame.UIMode.InGame;
                LSystemGame.instance.shouldTrackNextMovement = false;
            }
        }

    }
}
