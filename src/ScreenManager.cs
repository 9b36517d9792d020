/*
 * Builds every menu and in-game interface screen as a tree of UIObject elements, holds them, and
 * routes each frame's update, mouse test and draw to the one screen that is current. A single
 * instance is made lazily through CreateInstance. Its private constructor first creates the popup,
 * log and chat area that several screens share, then sets the default font, builds each screen and
 * starts on the main menu. SetScreen switches screens and remembers the previous one, so
 * GoToLastScreen can step back one level. Screens that are not current get no calls from this
 * class, and the shared elements are the same instances in every screen that lists them.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// Singleton owner of all screens. Only CreateInstance can construct it, since the constructor
    /// is private, and all navigation goes through SetScreen and GoToLastScreen.
    /// </summary>
    public class ScreenManager
    {
        /// <summary>
        /// Backing field for the singleton. It stays null until CreateInstance runs for the first
        /// time.
        /// </summary>
        static ScreenManager instance;

        /// <summary>
        /// Screen that receives every Update, TestMouse and Draw call. Those three methods use it
        /// without a null check, so it must hold a screen whenever they run. The constructor sets
        /// it to MainMenu.
        /// </summary>
        public Screen currentScreen;
        /// <summary>
        /// Previous screen for GoToLastScreen. It is still null right after construction, because
        /// the constructor assigns currentScreen directly instead of calling SetScreen. Only
        /// SetScreen changes it.
        /// </summary>
        public Screen lastScreen;

        /// <summary>
        /// Each screen field below is filled once by its matching SetUp method during construction.
        /// Nothing here rebuilds a screen later, so the same Screen object is reused every time it
        /// is shown.
        /// </summary>
        public Screen MainMenu;
        public Screen HUD;
        public Screen Options;
        public Screen SkirmishMenu;
        /// <summary>
        /// Built only when LSystemGame.instance.isDemo is true. Otherwise it stays null, and
        /// passing it to SetScreen would leave currentScreen null.
        /// </summary>
        public Screen NagScreen;
        public Screen PauseMenu;
        public Screen TutorialPauseMenu;
        public Screen CountdownScreen;
        public Screen VictoryScreen;
        public Screen DefeatScreen;
        public Screen Credits;
        public Screen LevelSelectScreen;
        public Screen MultiplayerMenu;
        public Screen MultiplayerStatusScreen;
        public Screen MultiplayerPauseMenu;
        public Screen MultiplayerVictoryScreen;
        public Screen MultiplayerDefeatScreen;

        /// <summary>
        /// Returns the stored instance without creating one, so it yields null until CreateInstance
        /// has been called.
        /// </summary>
        public static ScreenManager Instance
        {
            get
            {
                return instance;
            }
        }

        /// <summary>
        /// Creates the manager on the first call and returns that same object on every later call.
        /// The constructor reads LSystemGame.instance.font and LSystemGame.instance.isDemo, so
        /// LSystemGame.instance must already be assigned with its font loaded before the first
        /// call.
        /// </summary>
        public static ScreenManager CreateInstance()
        {
            if (instance == null)
            {
                instance = new ScreenManager();
            }

            return instance;
        }

        /// <summary>
        /// One PopupNotification object shared by HUD, LevelSelectScreen, MultiplayerMenu,
        /// MultiplayerVictoryScreen and MultiplayerDefeatScreen. It is public, so other code can
        /// reach the popup whichever screen is showing.
        /// </summary>
        public PopupNotification popup;

        /// <summary>
        /// Log object that is placed only in the HUD screen, yet it is held here so it can be
        /// reached while another screen is current.
        /// </summary>
        public Log log;

        /// <summary>
        /// One ChatArea object shared by HUD, CountdownScreen, MultiplayerPauseMenu,
        /// MultiplayerVictoryScreen and MultiplayerDefeatScreen. Moving between these screens keeps
        /// the same chat object on screen instead of a fresh one.
        /// </summary>
        public ChatArea chatArea;

        /// <summary>
        /// Forwards the frame time to the current screen only. Other screens, including ones that
        /// share elements with it, are not updated by this call.
        /// </summary>
        public void Update(float deltaT)
        {
            currentScreen.Update(deltaT);
        }

        /// <summary>
        /// Passes this frame's and the previous frame's mouse state through unchanged to the
        /// current screen, so only the elements of that screen see mouse input.
        /// </summary>
        public void TestMouse(MouseState mouseState, MouseState lastMouseState)
        {
            currentScreen.TestMouse(mouseState, lastMouseState);
        }

        /// <summary>
        /// Draws only the current screen with the caller's graphics device and sprite batch.
        /// </summary>
        public void Draw(GraphicsDevice g, SpriteBatch sb)
        {
            currentScreen.Draw(g, sb);
        }

        /// <summary>
        /// Example: with currentScreen = MainMenu, SetScreen(Options) leaves lastScreen = MainMenu
        /// and currentScreen = Options. There is no check for passing the screen that is already
        /// current. Doing so sets lastScreen equal to currentScreen and drops the earlier previous
        /// screen. A null argument is stored as it is.
        /// </summary>
        public void SetScreen(Screen screen)
        {
            lastScreen = currentScreen;
            currentScreen = screen;
        }

        /// <summary>
        /// Goes through SetScreen, so the two fields swap rather than pop. From Options with
        /// lastScreen = MainMenu, the call gives currentScreen = MainMenu and lastScreen = Options,
        /// and calling it again returns to Options. Only one step of history is kept.
        /// </summary>
        public void GoToLastScreen()
        {
            SetScreen(lastScreen);
        }

        /// <summary>
        /// Private, so CreateInstance is the only way to build the manager.
        /// </summary>
        ScreenManager()
        {
            // The three shared elements must exist before any SetUp call, because those methods
            // copy these references into their element lists. If they were created after the SetUp
            // calls, those lists would hold null.
            popup = new PopupNotification();
            log = new Log();
            chatArea = new ChatArea();

            // The font is assigned before any screen is built, so every element created by the
            // SetUp calls below is constructed after the default font is in place. This reads
            // LSystemGame.instance, which must not be null at this point.
            UIObject.defaultFont = LSystemGame.instance.font;

            // put opening screen here
            SetUpMainMenu();

            // None of these SetUp methods reads another screen field. Each fills only its own
            // field and uses the shared elements created above.
            SetUpOptions();

            SetUpCredits();

            SetUpSkirmishMenu();

            SetUpPauseMenu();

            SetUpTutorialPauseMenu();

            setUpMultiplayerPauseMenu();

            setUpMultiplayerMenu();

            setUpMultiplayerStatusScreen();

            SetUpVictoryScreen();

            SetUpDefeatScreen();

            setUpMultiplayerVictoryScreen();

            setUpMultiplayerDefeatScreen();

            // The nag screen exists only in a demo build. The main menu's demo badge is decided by
            // the same flag inside SetUpMainMenu.
            if (LSystemGame.instance.isDemo)
            {
                SetUpNagScreen();
            }

			// The HUD holds the shared chat area, log and popup. It must therefore be built after
			// they are created, which the constructor's order ensures.
			SetUpHUD();

            SetUpCountdownScreen();

            SetUpLevelSelectScreen();

            // get the first screen going
            currentScreen = MainMenu;
        }

        /// <summary>
        /// Builds a full-screen overlay: a darkening image with Fill alignment on both axes, zero
        /// position and zero size. It holds two large centred heading lines at y -380 and -320, a
        /// header at y -220, and five feature rows at y -120 through 200 spaced 80 apart. Two
        /// 250-by-65 buttons sit at x -200 and 200 on y 380, with the ids DemoBuyButton and
        /// DemoExitButton.
        /// </summary>
        private void SetUpNagScreen()
        {
            NagScreen = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,Vector2.Zero,UIObject.HAlign.Fill,UIObject.VAlign.Fill,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new Label(new Vector2(0,-380),UIObject.HAlign.Center,UIObject.VAlign.Center, "If you enjoyed playing Star-Twine,", Label.Style.big),
                    new Label(new Vector2(0,-320),UIObject.HAlign.Center,UIObject.VAlign.Center, "please consider purchasing the full version.", Label.Style.big),
                    new Label(new Vector2(0,-220),UIObject.HAlign.Center,UIObject.VAlign.Center, "The full version includes:", Label.Style.header),
                    new Label(new Vector2(0,-120),UIObject.HAlign.Center,UIObject.VAlign.Center, "- Unlimited levels to play on, from small simple levels to massive sprawling ones -", Label.Style.header),
                    new Label(new Vector2(0,-40),UIObject.HAlign.Center,UIObject.VAlign.Center, "- Medium, Hard and Very Hard difficulties for the AI -", Label.Style.header),
                    new Label(new Vector2(0,40),UIObject.HAlign.Center,UIObject.VAlign.Center, "- More in-game songs -", Label.Style.header),
                    new Label(new Vector2(0,120),UIObject.HAlign.Center,UIObject.VAlign.Center, "- A level browser to find and save your favourite levels -", Label.Style.header),
                    new Label(new Vector2(0,200),UIObject.HAlign.Center,UIObject.VAlign.Center, "- Online 1 vs 1 multiplayer and LAN play -", Label.Style.header),

                    new Button(new Vector2(-200,380),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.DemoBuyButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center, "Buy Now",Label.Style.header)
                    }),
                    new Button(new Vector2(200,380),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.DemoExitButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center, "Exit", Label.Style.header)
                    })
                })
            });
        }

        /// <summary>
        /// Builds the in-game overlay. It combines new InfoBar, RadialMenu and OnScreenPrompt
        /// objects with the shared chatArea, log and popup. It is the only screen that contains the
        /// log.
        /// </summary>
        private void SetUpHUD()
        {
            HUD = new Screen(new List<UIObject> {
                new InfoBar(),
				chatArea,
				log,
                new RadialMenu(),
				popup,
                new OnScreenPrompt()
            });
        }

        /// <summary>
        /// Builds the pre-game countdown screen: a CountdownTimer aligned to the bottom centre at
        /// offset (0, -200), plus the shared chat area.
        /// </summary>
        private void SetUpCountdownScreen()
        {
            CountdownScreen = new Screen(new List<UIObject> {
                new CountdownTimer(new Vector2(0,-200),UIObject.HAlign.Center,UIObject.VAlign.Bottom),
                chatArea
            });
        }

        /// <summary>
        /// Builds the level selection screen. It pairs a new LevelBrowser with the shared popup.
        /// </summary>
        private void SetUpLevelSelectScreen()
        {
            LevelSelectScreen = new Screen(new List<UIObject> {
                new LevelBrowser(),
                popup
            });
        }

        /// <summary>
        /// Builds the opening screen: a 1150-by-250 title image, then a 1550-by-200 darkened strip
        /// holding the five 200-wide buttons, then a 150-by-40 Credits button aligned to the bottom
        /// right. The strip's buttons sit at x -550, -275, 0, 275 and 550, which is 275 apart and
        /// leaves a 75-unit gap between 200-wide buttons. The Credits button uses "thumbnailbox"
        /// for both its normal and pressed images.
        /// </summary>
        private void SetUpMainMenu()
        {
            MainMenu = new Screen(new List<UIObject> {
                new UIObject(new Vector2(7,-100),new Vector2(1150,250),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"title"),
                new UIObject(new Vector2(0,75),new Vector2(1550,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button(new Vector2(-550,0),new Vector2(200,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Tutorial,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Tutorial")
                    }),
                    new Button(new Vector2(-275,0),new Vector2(200,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Skirmish,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Skirmish")
                    }),
                    new Button(new Vector2(0,0),new Vector2(200,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Multiplayer,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Multiplayer")
                    }),
                    new Button(new Vector2(275,0),new Vector2(200,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Options,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Options")
                    }),
                    new Button(new Vector2(550,0),new Vector2(200,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Exit,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Exit")
                    })
                }),
                new Button(new Vector2(0,0),new Vector2(150,40),UIObject.HAlign.Right,UIObject.VAlign.Bottom,UIID.ID.Credits,"thumbnailbox","thumbnailboxmouseover","thumbnailbox",new List<UIObject> {
                    new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Credits",Label.Style.HUD)
                })
            });

            // mark the main menu when this is a demo version
            if (LSystemGame.instance.isDemo)
            {
                // The demo badge is appended to the already built elements list, so it lands after
                // the Credits button. It is a 200-by-70 darkened box at (0, 400) with a large
                // "Demo" label.
                MainMenu.elements.Add(new UIObject(new Vector2(0, 400), new Vector2(200, 70), UIObject.HAlign.Center, UIObject.VAlign.Center, false, UIObject.ContentType.Image, "squaredarkener", new List<UIObject>
                {
                    new Label(new Vector2(0, 0), UIObject.HAlign.Center, UIObject.VAlign.Center, "Demo", Label.Style.big)
                }));
            }
        }

        /// <summary>
        /// Builds the settings screen. It has a 1000-by-890 box with a title tab above it, and a
        /// darkened strip at y 470 holding Accept and Cancel buttons at x -233 and 233.
        /// </summary>
        private void SetUpOptions()
        {
            // Each setting row pairs a right-aligned label at x -600 with a left-aligned 300-by-50
            // control at x 550. Rows step about 67 down, through 60, 127, 193 and so on to 797.
            // Each control's y is a few units above its label's, for example a label at 60 with a
            // switcher at 55. The resolution switcher starts with an empty option list here. The
            // other switchers list "On" before "Off", and the camera switcher lists "Oriented"
            // then "Free". The sliders are given no range or starting value here.
            Options = new Screen(new List<UIObject> {
                new UIObject(new Vector2(0,-35),new Vector2(1000,890),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"box",new List<UIObject> {
                    new UIObject(new Vector2(0,-40),new Vector2(300,40),UIObject.HAlign.Left,UIObject.VAlign.Top,false,UIObject.ContentType.Image,"titlebox", new List<UIObject> {
                        new Label(new Vector2(10,0), UIObject.HAlign.Left, UIObject.VAlign.Center, "Options")
                    }),

                    new Label(new Vector2(-600,60),UIObject.HAlign.Right,UIObject.VAlign.Top,"Resolution:",Label.Style.body),
                    new Switcher(new Vector2(550,55),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.ResolutionSwitcher,new List<string>()),
                    new Label(new Vector2(-600,127),UIObject.HAlign.Right,UIObject.VAlign.Top,"Brightness:",Label.Style.body),
                    new Slider(new Vector2(550,123),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.GammaSlider),
                    new Label(new Vector2(-600,193),UIObject.HAlign.Right,UIObject.VAlign.Top,"Refraction:",Label.Style.body),
                    new Switcher(new Vector2(550,189),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.RefractionSwitcher,new List<string> { "On", "Off"}),
                    new Label(new Vector2(-600,261),UIObject.HAlign.Right,UIObject.VAlign.Top,"Bloom/Blur:",Label.Style.body),
                    new Switcher(new Vector2(550,256),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.PostProcessSwitcher,new List<string> {"On","Off"}),
                    new Label(new Vector2(-600,328),UIObject.HAlign.Right,UIObject.VAlign.Top,"Soft Particles:",Label.Style.body),
                    new Switcher(new Vector2(550,323),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.SoftParticleSwitcher,new List<string> {"On","Off"}),
                    new Label(new Vector2(-600,395),UIObject.HAlign.Right,UIObject.VAlign.Top,"VSync:",Label.Style.body),
                    new Switcher(new Vector2(550,390),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.VSyncSwitcher,new List<string> {"On","Off"}),
                    new Label(new Vector2(-600,462),UIObject.HAlign.Right,UIObject.VAlign.Top,"Full-Screen Mode:",Label.Style.body),
                    new Switcher(new Vector2(550,457),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.FullScreenSwitcher,new List<string> {"On","Off"}),
                    new Label(new Vector2(-600,529),UIObject.HAlign.Right,UIObject.VAlign.Top,"Colour-Blind Mode:",Label.Style.body),
                    new Switcher(new Vector2(550,524),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.ColourBlindSwitcher,new List<string> {"On","Off"}),

                    new Label(new Vector2(-600,596),UIObject.HAlign.Right,UIObject.VAlign.Top,"Mouse Sensitivity:",Label.Style.body),
                    new Slider(new Vector2(550,591),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.MouseSensitivitySlider),

                    new Label(new Vector2(-600,663),UIObject.HAlign.Right,UIObject.VAlign.Top,"Camera Mode:",Label.Style.body),
                    new Switcher(new Vector2(550,658),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.CameraSwitcher,new List<string>{"Oriented","Free"}),

                    new Label(new Vector2(-600,730),UIObject.HAlign.Right,UIObject.VAlign.Top,"Sound Volume:",Label.Style.body),
                    new Slider(new Vector2(550,725),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.SoundSlider),
                    new Label(new Vector2(-600,797),UIObject.HAlign.Right,UIObject.VAlign.Top,"Music Volume:",Label.Style.body),
                    new Slider(new Vector2(550,790),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.MusicSlider)
                }),
                new UIObject(new Vector2(0,470),new Vector2(1000,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button(new Vector2(-233,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.OptionsAcceptButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Accept")
                    }),
                    new Button(new Vector2(233,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.OptionsCancelButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Cancel")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the credits screen. It has a 950-by-560 box with a title tab and one centred body
        /// label whose text uses \n for line breaks. Below it, a single Back button inside a
        /// 300-by-200 darkened strip at y 305 uses UIID.ID.BackButton, the same id as the Back
        /// button on the skirmish menu.
        /// </summary>
        private void SetUpCredits()
        {
            Credits = new Screen(new List<UIObject> {
                new UIObject(new Vector2(0,-50),new Vector2(950,560),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"box",new List<UIObject> {
                    new UIObject(new Vector2(0,-40),new Vector2(300,40),UIObject.HAlign.Left,UIObject.VAlign.Top,false,UIObject.ContentType.Image,"titlebox", new List<UIObject> {
                        new Label(new Vector2(10,0), UIObject.HAlign.Left, UIObject.VAlign.Center, "Credits")
                    }),
                    new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Star-Twine, including all design, programming, art, and\naudio, was created by Sam Porter.\n\nFonts used are Zekton by Lee Norwood and Crystal by\nDana Whitfield.\n\nStar-Twine uses the lidgren library by Chris Hollis\nwhich is licensed under the MIT License:\nhttp://www.opensource.org/licenses/mit-license.php\n\nSpecial thanks to Alex Porter, Jamie Fenwick,\nRobin Ashdown, Kim Marlowe, and Pat\nMarlowe for testing.",Label.Style.body)
                }),
                new UIObject(new Vector2(0,305),new Vector2(300,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button(new Vector2(0,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.BackButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Back")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the single-player setup screen. It has an 820-by-385 box with a title tab, a
        /// centred description, and two rows at y 217.5 and 283.5, which are 66 apart. Play and
        /// Back buttons sit at x -186 and 186 in a strip at y 217.5.
        /// </summary>
        private void SetUpSkirmishMenu()
        {
            // The difficulty switcher receives a new List built from
            // HeuristicAIplayer.DifficultyNames. The List constructor copies the entries, so the
            // switcher's list is separate from that source. The level switcher offers "Random"
            // then "Custom".
            SkirmishMenu = new Screen(new List<UIObject> {
                new UIObject(new Vector2(0,-50),new Vector2(820,385),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"boxmedium",new List<UIObject> {
                    new UIObject(new Vector2(0,-40),new Vector2(300,40),UIObject.HAlign.Left,UIObject.VAlign.Top,false,UIObject.ContentType.Image,"titlebox", new List<UIObject> {
                        new Label(new Vector2(10,0), UIObject.HAlign.Left, UIObject.VAlign.Center, "Skirmish")
                    }),
                    new Label(new Vector2(0,60),UIObject.HAlign.Center,UIObject.VAlign.Top,"Battle the enemy on randomly generated levels.\nDestroy all of the enemy's energy nodes before\nthey destroy yours.",Label.Style.body),

                    new Label(new Vector2(-525,217.5f),UIObject.HAlign.Right,UIObject.VAlign.Top,"Difficulty:",Label.Style.body),
                    new Switcher(new Vector2(375,212.5f),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.DifficultySwitcher,new List<string>(HeuristicAIplayer.DifficultyNames)),

                    new Label(new Vector2(-525,283.5f),UIObject.HAlign.Right,UIObject.VAlign.Top,"Level:",Label.Style.body),
                    new Switcher(new Vector2(375,278.5f),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.SkirmishLevelSwitcher,new List<string> {"Random","Custom"})
                }),
                new UIObject(new Vector2(0,217.5f),new Vector2(1000,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button(new Vector2(-186,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.SkirmishPlayButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Play")
                    }),
                    new Button(new Vector2(186,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.BackButton,"button","buttonmouseover","buttonpressed",new List<UIObject> { 
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Back")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the in-game pause menu. It is a 350-by-300 darkened panel with a centred title
        /// tab at y -170 and three 300-by-65 buttons at y -85, 0 and 85, 85 apart, with the ids
        /// Resume, Options and SurrenderButton. UIID.ID.Options is the same id used on the main
        /// menu, so that id alone does not tell which screen raised it.
        /// </summary>
        private void SetUpPauseMenu()
        {
            PauseMenu = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(300,40),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"titleboxcentered", new List<UIObject> {
                        new Label(new Vector2(0,0), UIObject.HAlign.Center, UIObject.VAlign.Center, "Paused")
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Resume,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Resume")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Options,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Options")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.SurrenderButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Surrender")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the tutorial's pause menu. It matches SetUpPauseMenu element for element, except
        /// that the third button uses UIID.ID.ExitToMain with the label "Exit" instead of
        /// Surrender.
        /// </summary>
        private void SetUpTutorialPauseMenu()
        {
            TutorialPauseMenu = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(300,40),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"titleboxcentered", new List<UIObject> {
                        new Label(new Vector2(0,0), UIObject.HAlign.Center, UIObject.VAlign.Center, "Paused")
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Resume,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Resume")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Options,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Options")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.ExitToMain,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Exit")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the multiplayer pause menu. The shared chat area comes first in the list, and the
        /// panel has no title tab. Its first button reads "Back to Game" but carries the same
        /// UIID.ID.Resume id as the other pause menus, followed by Options and SurrenderButton at y
        /// 0 and 85.
        /// </summary>
        private void setUpMultiplayerPauseMenu()
        {
            MultiplayerPauseMenu = new Screen(new List<UIObject> {
                chatArea,
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Resume,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Back to Game")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Options,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Options")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.SurrenderButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Surrender")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the single-player win screen. A 1920-by-400 "brightstreak" image with a large
        /// "Victory!" label is nested inside the 350-by-300 panel at y -170, the spot the pause
        /// menus use for their title. Below it come Restart, NewLevel and ExitToMain buttons at y
        /// -85, 0 and 85. It holds neither the chat area nor the popup.
        /// </summary>
        private void SetUpVictoryScreen()
        {
            VictoryScreen = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(1920,400),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"brightstreak",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Victory!",Label.Style.big)
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Restart,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Restart Level")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.NewLevel,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"New Level")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.ExitToMain,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Exit")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the single-player loss screen with the same panel and buttons as the victory
        /// screen, but with a "darkstreak" image and a "Defeat" label. A UsefulTip sits outside the
        /// panel, at the top level of the list, aligned to the bottom centre at offset (0, -60).
        /// </summary>
        private void SetUpDefeatScreen()
        {
            DefeatScreen = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(1920,400),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkstreak",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Defeat",Label.Style.big)
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.Restart,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Restart Level")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.NewLevel,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"New Level")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.ExitToMain,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Exit")
                    })
                    }),
                new UsefulTip(new Vector2(0,-60),UIObject.HAlign.Center,UIObject.VAlign.Bottom)
            });
        }

        /// <summary>
        /// Builds the multiplayer lobby screen. An 860-by-445 box holds a description and three
        /// rows at y 217.5, 283.5 and 349.5, which are 66 apart. The rows are a nickname Textbox, a
        /// search switcher offering "Internet" then "LAN", and a level switcher offering "Any",
        /// "Random" then "Custom". The strip below has Find Game, Host Game and Back buttons at x
        /// -300, 0 and 300. The Back button uses MultiplayerBackButton rather than the BackButton
        /// id shared by Credits and Skirmish. The shared popup is the last element.
        /// </summary>
        private void setUpMultiplayerMenu()
        {
            MultiplayerMenu = new Screen(new List<UIObject> {
                new UIObject(new Vector2(0,-50),new Vector2(860,445),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"boxmedium",new List<UIObject> {
                    new UIObject(new Vector2(0,-40),new Vector2(300,40),UIObject.HAlign.Left,UIObject.VAlign.Top,false,UIObject.ContentType.Image,"titlebox", new List<UIObject> {
                        new Label(new Vector2(10,0), UIObject.HAlign.Left, UIObject.VAlign.Center, "Multiplayer")
                    }),
                    new Label(new Vector2(0,60),UIObject.HAlign.Center,UIObject.VAlign.Top,"Battle other players on randomly generated levels.\nDestroy all of the enemy's energy nodes before\nthey destroy yours.",Label.Style.body),

                    new Label(new Vector2(-525,217.5f),UIObject.HAlign.Right,UIObject.VAlign.Top,"Nickname:",Label.Style.body),
                    new Textbox(new Vector2(375,212.5f),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,0,UIObject.HAlign.Center,false,true,false,16,UIID.ID.NicknameTextbox),
                    new Label(new Vector2(-525,283.5f),UIObject.HAlign.Right,UIObject.VAlign.Top,"Search on:",Label.Style.body),
                    new Switcher(new Vector2(375,278.5f),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.ProtocolSwitcher,new List<string> {"Internet","LAN"}),

                    new Label(new Vector2(-525,349.5f),UIObject.HAlign.Right,UIObject.VAlign.Top,"Level:",Label.Style.body),
                    new Switcher(new Vector2(375,344.5f),new Vector2(300,50),UIObject.HAlign.Left,UIObject.VAlign.Top,UIID.ID.MultiplayerLevelSwitcher,new List<string> {"Any","Random","Custom"})
                }),
                new UIObject(new Vector2(0,241.5f),new Vector2(1000,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button(new Vector2(-300,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.MultiplayerSearchButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Find Game")
                    }),
                    new Button(new Vector2(0,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.MultiplayerHostButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Host Game")
                    }),
                    new Button(new Vector2(300,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.MultiplayerBackButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center, "Back")
                    })
                }),
                popup
                });
        }

        /// <summary>
        /// Builds the connection progress screen. A NetworkStatus element sits inside a 1000-by-200
        /// darkened strip at the centre, and a single Cancel button with the
        /// MultiplayerCancelButton id sits in a 250-by-80 strip at y 100.
        /// </summary>
        private void setUpMultiplayerStatusScreen()
        {
            MultiplayerStatusScreen = new Screen(new List<UIObject> {
                new UIObject(Vector2.Zero,new Vector2(1000,200),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new NetworkStatus(),

                }),
                new UIObject(new Vector2(0,100),new Vector2(250,80),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkener",new List<UIObject> {
                    new Button (new Vector2(0,0),new Vector2(250,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.MultiplayerCancelButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label (new Vector2(0,0), UIObject.HAlign.Center, UIObject.VAlign.Center, "Cancel")
                    })
                })
            });
        }

        /// <summary>
        /// Builds the multiplayer win screen. The shared chat area comes first and the shared popup
        /// last. Between them is the same streak and "Victory!" panel as the single-player version,
        /// holding buttons with the ids FindNewGameButton, HostNewGameButton, SaveButton and
        /// ExitToMain instead of Restart and NewLevel.
        /// </summary>
        private void setUpMultiplayerVictoryScreen()
        {
            MultiplayerVictoryScreen = new Screen(new List<UIObject>() {

                chatArea,

                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(1920,400),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"brightstreak",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Victory!",Label.Style.big)
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.FindNewGameButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Find New Game")
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.HostNewGameButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Host New Game")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.SaveButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Save Level")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.ExitToMain,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Exit")
                    })
                }),
                popup
            });

        }

        /// <summary>
        /// Builds the multiplayer loss screen. It mirrors setUpMultiplayerVictoryScreen with a
        /// "darkstreak" image and a "Defeat" label, and keeps the same four button ids, chat area
        /// and popup. Unlike the single-player defeat screen, it adds no UsefulTip.
        /// </summary>
        private void setUpMultiplayerDefeatScreen()
        {
            MultiplayerDefeatScreen = new Screen(new List<UIObject>() {
                chatArea,
                new UIObject(Vector2.Zero,new Vector2(350,300),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"squaredarkener",new List<UIObject> {
                    new UIObject(new Vector2(0,-170),new Vector2(1920,400),UIObject.HAlign.Center,UIObject.VAlign.Center,false,UIObject.ContentType.Image,"darkstreak",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Defeat",Label.Style.big)
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.FindNewGameButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Find New Game")
                    }),
                    new Button(new Vector2(0,-85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.HostNewGameButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Host New Game")
                    }),
                    new Button(new Vector2(0,0),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.SaveButton,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0,0),UIObject.HAlign.Center,UIObject.VAlign.Center,"Save Level")
                    }),
                    new Button(new Vector2(0, 85),new Vector2(300,65),UIObject.HAlign.Center,UIObject.VAlign.Center,UIID.ID.ExitToMain,"button","buttonmouseover","buttonpressed",new List<UIObject> {
                        new Label(new Vector2(0, 0),UIObject.HAlign.Center, UIObject.VAlign.Center,"Exit")
                    })
                }),
                popup
                });
        }
    }
}
