/*
 * Implements a clickable image button whose behaviour is chosen by its UIID value. OnMouseOver
 * runs with the current and previous mouse states, swaps the shown image between the regular,
 * hover and pressed textures, and calls DoAction once when the left button is released over a
 * button that was pressed on it. Update first re-applies per-ID rules that hide or move some
 * multiplayer buttons according to the host flag and the chosen protocol, then defers to the base
 * UI update. DoAction is one switch on the ID that drives screens, level setup, settings and
 * networking through the game's shared singletons, so each case needs those singletons to exist
 * already. Subclasses can override DoAction and OnMouseOver, as the level browser tab does.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class Button : UIObject
    {
        /// <summary>
        /// Selects both the per-frame rules in Update and the case run by DoAction; an ID with no
        /// case there makes a click do nothing.
        /// </summary>
        public UIID.ID ID;
        /// <summary>
        /// The three image IDs are written into the base param field by OnMouseOver to pick the
        /// texture for the current state; a subclass may reassign them before each call.
        /// </summary>
        public String regularImageID;
        public String mouseOverImageID;
        public String clickImageID;
        /// <summary>
        /// When set, OnMouseOver dims the button and never reaches DoAction; nothing in this class
        /// clears it again.
        /// </summary>
        public bool disabled;
        /// <summary>
        /// True from a left press that began over the button until the mouse is released; a release
        /// over the button while this is set is what fires DoAction.
        /// </summary>
        public bool pressed;

        /// <summary>
        /// Passes the regular image as the initial content, so the button shows its idle texture
        /// before the first OnMouseOver call.
        /// </summary>
        public Button(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign,
            UIID.ID ID, String regularImageID, String mouseOverImageID, String clickImageID)
            : base(pos, size, hAlign, vAlign, true, ContentType.Image, regularImageID)
        {
            this.ID = ID;
            this.regularImageID = regularImageID;
            this.mouseOverImageID = mouseOverImageID;
            this.clickImageID = clickImageID;

            // In the demo build the multiplayer and new-level buttons are disabled at creation;
            // Update repeats the same rule each frame.
            if (LSystemGame.instance.isDemo)
            {
                if (ID == UIID.ID.Multiplayer || ID == UIID.ID.NewLevel)
                {
                    disabled = true;
                }
            }
        }

        /// <summary>
        /// Same as the first constructor but with child elements, such as a label drawn over the
        /// image; it does not run the demo check, which Update applies on its first call.
        /// </summary>
        public Button(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign,
            UIID.ID ID, String regularImageID, String mouseOverImageID, String clickImageID, List<UIObject> InnerElements)
            : base(pos, size, hAlign, vAlign, true, ContentType.Image, regularImageID, InnerElements)
        {
            this.ID = ID;
            this.regularImageID = regularImageID;
            this.mouseOverImageID = mouseOverImageID;
            this.clickImageID = clickImageID;
        }

        public override void Update(float deltaT)
        {
            if (LSystemGame.instance.isDemo)
            {
                if (ID == UIID.ID.Multiplayer || ID == UIID.ID.NewLevel)
                {
                    disabled = true;
                }
            }

            // Visibility and position rules for multiplayer-menu buttons are recomputed every
            // frame, so a change of protocol or host role shows up on the next update.
            switch (ID)
            {
                // Find is hidden exactly when the player is host on a non-Internet protocol, and
                // HostNew is hidden in every other case, so exactly one of the pair is visible at
                // any time.
                case UIID.ID.FindNewGameButton:
                    if (NetworkManager.Instance.isHost && Settings.Instance.MULTIPLAYER_PROTOCOL != Settings.MultiplayerProtocol.Internet)
                    {
                        hidden = true;
                    }
                    else
                    {
                        hidden = false;
                    }
                    break;

                case UIID.ID.HostNewGameButton:
                    if (!NetworkManager.Instance.isHost || Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.Internet)
                    {
                        hidden = true;
                    }
                    else
                    {
                        hidden = false;
                    }
                    break;

                // The host button is hidden under the Internet protocol; the search and back
                // buttons below sit at -180 and 180 under LAN and move out to -300 and 300
                // otherwise.
                case UIID.ID.MultiplayerHostButton:
                    if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.Internet)
                    {
                        hidden = true;
                    }
                    else
                    {
                        hidden = false;
                    }
                    break;

                case UIID.ID.MultiplayerSearchButton:
                    if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.LAN)
                    {
                        pos.X = -180f;
                    }
                    else
                    {
                        pos.X = -300f;
                    }
                    break;

                case UIID.ID.MultiplayerBackButton:
                    if (Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.LAN)
                    {
                        pos.X = 180f;
                    }
                    else
                    {
                        pos.X = 300f;
                    }
                    break;
            }

            // Runs after the rules above, so the base update works with the hidden flag and
            // position set this frame.
            base.Update(deltaT);
        }

        /// <summary>
        /// isMouseOver tells whether the cursor is over this button; the previous mouse state is
        /// needed to tell a fresh press from a held one.
        /// </summary>
        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            // Input is accepted only if the button is enabled and no popup is showing, except for
            // the popup's own OK button, which must stay clickable while the popup blocks the
            // rest.
            if (!disabled && (PopupNotification.instance.hidden || ID == UIID.ID.NotificationOkButton))
            {
                opacity = 1f;

                if (isMouseOver)
                {
                    // A press counts when it starts this frame over the button, or when the button
                    // is already pressed; holding the mouse after pressing elsewhere and then
                    // moving over the button does not press it.
                    if (mouseState.LeftButton == ButtonState.Pressed
                        && (lastMouseState.LeftButton == ButtonState.Released
                            || pressed))
                    {
                        this.param = clickImageID;
                        pressed = true;
                    }
                    else
                    {
                        // On release over the button after a press, pressed is cleared before
                        // DoAction, so the action fires once per press-release pair.
                        if (mouseState.LeftButton == ButtonState.Released
                            && pressed)
                        {
                            pressed = false;

                            DoAction();
                        }

                        // Reached while the mouse is held without counting as a press on this
                        // button, as in a drag from elsewhere; the current image is left
                        // unchanged.
                        if (mouseState.LeftButton == ButtonState.Pressed)
                        {
                            // do nothing
                        }
                        else
                        {
                            this.param = mouseOverImageID;
                        }
                    }
                }
                else
                {
                    // Off the button the idle image shows, but pressed stays set while the mouse
                    // is held, so dragging off and back on before releasing still clicks;
                    // releasing off the button cancels the press.
                    this.param = regularImageID;

                    if (mouseState.LeftButton == ButtonState.Released)
                    {
                        pressed = false;
                    }
                }
            }
            else
            {
                // Disabled or blocked buttons are drawn at 30% opacity with the idle image;
                // pressed is not changed here.
                opacity = .3f;
                this.param = regularImageID;
            }
        }

        /// <summary>
        /// Runs the command for this button's ID; within this class only OnMouseOver calls it, once
        /// per completed click. The cases change shared game state directly, so the order of calls
        /// inside a case matters where noted.
        /// </summary>
        public virtual void DoAction()
        {
            switch (ID)
            {
                // The switcher arrows cast the parent UI object to Switcher, so they must be
                // children of a Switcher or the cast throws.
                case UIID.ID.SwitcherLeft:
                    ((Switcher)(parent)).Decrement();
                    break;

                case UIID.ID.SwitcherRight:
                    ((Switcher)(parent)).Increment();
                    break;

                // In the demo, Exit shows the nag screen in pause-menu mode instead of quitting.
                case UIID.ID.Exit:
                    if (!LSystemGame.instance.isDemo)
                    {
                        LSystemGame.instance.Exit();
                    }
                    else
                    {
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.NagScreen);
                        LSystemGame.instance.uiMode = LSystemGame.UIMode.PauseMenu;
                    }
                    break;

                case UIID.ID.DemoExitButton:
                    LSystemGame.instance.Exit();
                    break;

                // Opens the purchase page with the system's default handler and then quits the
                // game.
                case UIID.ID.DemoBuyButton:
                    System.Diagnostics.Process.Start("http://game-shop.example/download.html");
                    LSystemGame.instance.Exit();
                    break;

                case UIID.ID.Skirmish:
                    ScreenManager.Instance.SetScreen(ScreenManager.Instance.SkirmishMenu);
                    break;

                // Leaves multiplayer mode, then either starts a random level at once or opens the
                // level browser to pick a seed; the demo always starts the level from one fixed
                // seed instead.
                case UIID.ID.SkirmishPlayButton:
                    LSystemGame.instance.multiplayerMode = false;

                    if (!LSystemGame.instance.isDemo)
                    {
                        if (Settings.Instance.RANDOM_LEVEL)
                        {
                            LSystemGame.instance.InitializeLevel(false, true, null);
                        }
                        else
                        {
                            LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                            ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                            LevelBrowser.Instance.Init();
                        }
                    }
                    else
                    {
                        LSystemGame.instance.InitializeLevel(false, false, null, 866431349);
                    }
                    break;

                // Same as the non-demo skirmish path.
                case UIID.ID.NewLevel:
                    LSystemGame.instance.multiplayerMode = false;

                    if (Settings.Instance.RANDOM_LEVEL)
                    {
                        LSystemGame.instance.InitializeLevel(false, true, null);
                    }
                    else
                    {
                        LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                        LevelBrowser.Instance.Init();
                    }
                    break;

                case UIID.ID.Options:
                    ScreenManager.Instance.SetScreen(ScreenManager.Instance.Options);
                    break;

                // The display and render targets are rebuilt only when an option set
                // needsDisplayRefresh, and the flag is cleared afterwards; settings are saved
                // before going back.
                case UIID.ID.OptionsAcceptButton:
                    if (LSystemGame.instance.needsDisplayRefresh)
                    {
                        LSystemGame.instance.initializeDisplay();
                        LSystemGame.instance.SetupRenderTargets();
                        LSystemGame.instance.needsDisplayRefresh = false;
                    }

                    Settings.Save();
                    ScreenManager.Instance.GoToLastScreen();
                    break;

                // Discards edits by reloading the saved settings, re-initialising the options
                // screen so its controls reflect the reloaded values, and re-applying gamma and
                // sound volumes from them.
                case UIID.ID.OptionsCancelButton:
                    LSystemGame.instance.needsDisplayRefresh = false;
                    Settings.Load();
                    ScreenManager.Instance.Options.Init();
                    Renderer.Instance.SetGammaRamp(Settings.Instance.GAMMA_CORRECTION);
                    ScreenManager.Instance.GoToLastScreen();
                    SoundManager.Instance.UpdateVolumes();
                    break;

                // Returns to play without tracking the next mouse movement; the countdown screen
                // is shown again if the start countdown had not finished.
                case UIID.ID.Resume:
                    LSystemGame.instance.uiMode = LSystemGame.UIMode.InGame;
                    LSystemGame.instance.shouldTrackNextMovement = false;

                    if (LSystemGame.instance.countdownDone)
                    {
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.HUD);
                    }
                    else
                    {
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.CountdownScreen);
                    }
                    break;

                // In multiplayer the NetworkManager is re-initialised before the menus are set up
                // again.
                case UIID.ID.ExitToMain:
                    if (LSystemGame.instance.multiplayerMode)
                    {
                        NetworkManager.Instance.Init();
                    }
                    LSystemGame.instance.DoMenuInitialization();
                    break;

                // Marks the game as lost and over, with the countdown done and the mode back to
                // in-game; hasNotifiedOfGameOver is reset so the game-over notice counts as not
                // yet given. In multiplayer the opponent is sent a surrender message.
                case UIID.ID.SurrenderButton:
                    LSystemGame.instance.youWin = false;
                    LSystemGame.instance.gameOver = true;
                    LSystemGame.instance.countdownDone = true;
                    LSystemGame.instance.uiMode = LSystemGame.UIMode.InGame;
                    LSystemGame.instance.hasNotifiedOfGameOver = false;

                    if (LSystemGame.instance.multiplayerMode)
                    {
                        NetworkManager.Instance.SendSurrenderMessage();
                    }
                    break;

                // Rebuilds the current level from its stored seed, so the same layout comes back.
                case UIID.ID.Restart:
                    LSystemGame.instance.InitializeLevel(false, false, null, LSystemGame.instance.param.seed);
                    break;

                case UIID.ID.BackButton:
                    ScreenManager.Instance.GoToLastScreen();
                    break;

                case UIID.ID.MultiplayerBackButton:
                    ScreenManager.Instance.GoToLastScreen();
                    break;

                case UIID.ID.Credits:
                    ScreenManager.Instance.SetScreen(ScreenManager.Instance.Credits);
                    break;

                case UIID.ID.Tutorial:
                    LSystemGame.instance.multiplayerMode = false;
                    LSystemGame.instance.InitializeLevel(true, false, Level.TutorialLevel);
                    break;

                // If the popup was raised with returnToMainMenu, the menus are rebuilt and the
                // popup hidden directly; otherwise HideNotification closes it.
                case UIID.ID.NotificationOkButton:
                    if (PopupNotification.instance.returnToMainMenu)
                    {
                        LSystemGame.instance.DoMenuInitialization();

                        PopupNotification.instance.hidden = true;
                    }
                    else
                    {
                        PopupNotification.instance.HideNotification();
                    }
                    break;

                // Single player starts the seed picked in the browser. Multiplayer rebuilds the
                // menus, sets the multiplayer menu and then the status screen, and hosts when host
                // under LAN, otherwise searches. The browser's resources are freed afterwards in
                // both cases.
                case UIID.ID.CustomPlayButton:
                    if (!LSystemGame.instance.multiplayerMode)
                    {
                        LSystemGame.instance.InitializeLevel(false, false, null, LevelBrowser.Instance.selectedSeed);
                    }
                    else
                    {
                        LSystemGame.instance.DoMenuInitialization();
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerMenu);
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerStatusScreen);

                        if (NetworkManager.Instance.isHost && Settings.Instance.MULTIPLAYER_PROTOCOL == Settings.MultiplayerProtocol.LAN)
                        {
                            NetworkManager.Instance.HostGame();
                        }
                        else
                        {
                            NetworkManager.Instance.SearchForGame();
                        }
                    }

                    LevelBrowser.Instance.FreeResources();
                    break;

                case UIID.ID.CustomBackButton:
                    if (ScreenManager.Instance.lastScreen == ScreenManager.Instance.SkirmishMenu
                        || ScreenManager.Instance.lastScreen == ScreenManager.Instance.MultiplayerMenu)
                    {
                        // The last screen is read before DoMenuInitialization runs and set again
                        // afterwards, so Back returns to the skirmish or multiplayer menu that
                        // opened the browser.
                        Screen last = ScreenManager.Instance.lastScreen;
                        LSystemGame.instance.DoMenuInitialization();
                        ScreenManager.Instance.SetScreen(last);
                    }
                    else
                    {
                        // Otherwise the browser was opened from a game: the pause menu comes back
                        // and the current lsystem is copied into the buffers again.
                        LSystemGame.instance.uiMode = LSystemGame.UIMode.PauseMenu;
                        ScreenManager.Instance.GoToLastScreen();
                        LSystemGame.instance.copyToBuffers(LSystemGame.instance.lsystem);
                    }

                    LevelBrowser.Instance.FreeResources();
                    break;

                case UIID.ID.CustomSaveButton:
                    SavedLevels.Instance.SaveLevel(LevelBrowser.Instance.selectedSeed);
                    break;

                // Scrolls up or down by one full page of thumbnails.
                case UIID.ID.CustomUpButton:
                    LevelBrowser.Instance.Scroll(-LevelBrowser.NUM_THUMBNAILS);
                    break;

                case UIID.ID.CustomDownButton:
                    LevelBrowser.Instance.Scroll(LevelBrowser.NUM_THUMBNAILS);
                    break;

                case UIID.ID.Multiplayer:
                    LSystemGame.instance.multiplayerMode = true;
                    ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerMenu);
                    break;

                case UIID.ID.MultiplayerHostButton:
                    // A nickname is required: an empty name or the text You is rejected with a
                    // popup. A custom level goes through the level browser first; any other level
                    // choice starts hosting at once.
                    if (Settings.Instance.MULTIPLAYER_NICKNAME != "" &&
                        Settings.Instance.MULTIPLAYER_NICKNAME != "You")
                    {
                        NetworkManager.Instance.isHost = true;

                        if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.CUSTOM)
                        {
                            ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerStatusScreen);
                            NetworkManager.Instance.HostGame();
                        }
                        else
                        {
                            LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                            ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                            LevelBrowser.Instance.Init();
                        }
                    }
                    else
                    {
                        PopupNotification.instance.ShowNotification("Error", "Please enter a nickname.", false);
                    }
                    break;

                case UIID.ID.MultiplayerSearchButton:
                    if (Settings.Instance.MULTIPLAYER_NICKNAME != "" &&
                        Settings.Instance.MULTIPLAYER_NICKNAME != "You")
                    {
                        // Same flow as hosting, but with the client role and a search instead of a
                        // hosted game.
                        NetworkManager.Instance.isHost = false;

                        if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.CUSTOM)
                        {
                            ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerStatusScreen);
                            NetworkManager.Instance.SearchForGame();
                        }
                        else
                        {
                            LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                            ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                            LevelBrowser.Instance.Init();
                        }
                    }
                    else
                    {
                        PopupNotification.instance.ShowNotification("Error", "Please enter a nickname.", false);
                    }
                    break;

                // Same as the host and search buttons above, without the nickname check and
                // without setting the role.
                case UIID.ID.HostNewGameButton:
                    if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.CUSTOM)
                    {
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerStatusScreen);
                        NetworkManager.Instance.HostGame();
                    }
                    else
                    {
                        LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                        LevelBrowser.Instance.Init();
                    }
                    break;

                case UIID.ID.FindNewGameButton:
                    if (Settings.Instance.MULTIPLAYER_LEVEL != NetCommon.MultiplayerLevel.CUSTOM)
                    {
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.MultiplayerStatusScreen);
                        NetworkManager.Instance.SearchForGame();
                    }
                    else
                    {
                        LSystemGame.instance.uiMode = LSystemGame.UIMode.LevelBrowser;
                        ScreenManager.Instance.SetScreen(ScreenManager.Instance.LevelSelectScreen);
                        LevelBrowser.Instance.Init();
                    }
                    break;

                // Cancels the network operation and goes back; when that leads to the multiplayer
                // menu, the menu's own previous screen is set to the main menu so a further Back
                // goes there.
                case UIID.ID.MultiplayerCancelButton:
                    NetworkManager.Instance.Cancel();
                    if (ScreenManager.Instance.lastScreen == ScreenManager.Instance.MultiplayerMenu)
                    {
                        ScreenManager.Instance.GoToLastScreen();
                        ScreenManager.Instance.lastScreen = ScreenManager.Instance.MainMenu;
                    }
                    else
                    {
                        ScreenManager.Instance.GoToLastScreen();
                    }
                    break;

                // Saves the seed of the level currently being played.
                case UIID.ID.SaveButton:
                    SavedLevels.Instance.SaveLevel(LSystemGame.instance.param.seed);
                    break;
            }
        }

    }
}
