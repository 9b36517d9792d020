/*
 * Shares one TestGame across all tests, with XDG_CONFIG_HOME pointed at a fresh temporary folder
 * so settings and saved levels never touch the user's files. The "Game" collection ties every
 * GameTest subclass to that fixture, and test parallelism is off. TestGame advances time in two
 * ways: Step runs the normal Update and, if asked, Draw with a chosen elapsed time, while Frame
 * calls the private UpdateLevel by reflection with made-up mouse and keyboard input. GameTest
 * resets the network, flags, settings and menus around each test. Its helpers walk the UI tree to
 * find controls by ID, click them and run the clock.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using LSystemSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StarTwine.Tests
{
    // The game with its protected frame methods opened to the tests.
    public class TestGame : LSystemGame
    {
        /// <summary>
        /// These member names must match LSystemGame's private members; if one is renamed,
        /// GetMethod or GetField returns null and Frame throws.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        static readonly MethodInfo updateLevel = typeof(LSystemGame).GetMethod("UpdateLevel", Private);
        static readonly FieldInfo lastMouseState = typeof(LSystemGame).GetField("lastMouseState", Private);

        public void Start()
        {
            // Initialize is called directly; no game loop runs, so frames happen only when a test
            // calls Step or Frame.
            Initialize();
        }

        public void Step(float seconds, bool draw = false)
        {
            // Only the fourth span carries the frame time, in 100 ns ticks: 0.1 s becomes
            // 1,000,000 ticks; the other spans stay zero.
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromTicks((long)Math.Round(seconds * 1e7)));
            Update(time);
            if (draw)
            {
                Draw(time);
            }
        }

        // A frame of the level with this mouse and keyboard, as Update passes the window's input on.
        public void Frame(float seconds, MouseState mouse, params Keys[] keys)
        {
            // UpdateLevel is reached here without going through Update, so the frame length is
            // written to deltaT by hand.
            deltaT = seconds;
            updateLevel.Invoke(this, new object[] { mouse, new KeyboardState(keys) });
            // Stored afterwards, so the next Frame sees this mouse as the previous state; a
            // release only follows a press across two calls.
            lastMouseState.SetValue(this, mouse);
        }

        public MouseState Mouse(ButtonState left, ButtonState right = ButtonState.Released)
        {
            // The pointer sits at the middle of the back buffer, with no wheel movement and the
            // middle and extra buttons released.
            return new MouseState(GraphicsDevice.PresentationParameters.BackBufferWidth / 2, GraphicsDevice.PresentationParameters.BackBufferHeight / 2,
                0, left, ButtonState.Released, right, ButtonState.Released, ButtonState.Released);
        }

        // Holds the left button until the build menu opens, points at the item and lets go.
        public void BuildFromMenu(int radialIndex)
        {
            // The button is held for at most ten 0.1 s frames; if the menu has not opened by then,
            // the release still happens.
            for (int i = 0; i < 10 && uiMode != UIMode.BuildMenu; i++)
            {
                Frame(0.1f, Mouse(ButtonState.Pressed));
            }
            // The selection is written straight into the menu instead of being reached by moving
            // the mouse.
            RadialMenu.Instance.selected = radialIndex;
            Frame(0.1f, Mouse(ButtonState.Released));
        }
    }

    // One game for the whole run: its singletons are process-wide.
    public class GameFixture : IDisposable
    {
        /// <summary>
        /// Static, so DataFile works without an instance; the GUID keeps concurrent runs in
        /// separate folders.
        /// </summary>
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "startwine-tests-" + Guid.NewGuid().ToString("N"));
        public readonly TestGame Game;

        public GameFixture()
        {
            Directory.CreateDirectory(ConfigDir);
            // Set before the game is created, so its data files land under ConfigDir/Star-Twine,
            // where DataFile looks for them.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", ConfigDir);
            Game = new TestGame();
            Game.Start();
        }

        public static string DataFile(string name)
        {
            return Path.Combine(ConfigDir, "Star-Twine", name);
        }

        public void Dispose()
        {
            NetworkManager.Instance.Init();
            // Deletes the folder recursively, including all files the tests saved.
            Directory.Delete(ConfigDir, true);
        }
    }

    /// <summary>
    /// This name matches the [Collection("Game")] on GameTest, which is how xUnit hands each test
    /// class the same GameFixture.
    /// </summary>
    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    // Base of every test class: each test starts at the main menu with the saved settings.
    [Collection("Game")]
    public abstract class GameTest : IDisposable
    {
        protected readonly TestGame Game;

        protected GameTest(GameFixture fixture)
        {
            Game = fixture.Game;
            // Reset runs both here and in Dispose, so a test that fails halfway still leaves a
            // clean state for the next one.
            Reset();
        }

        protected Player User
        {
            // Index 0 is the local user only outside multiplayer; a joining peer makes the user
            // index 1, as MultiplayerTests shows.
            get { return Game.players[0]; }
        }

        protected Player Enemy
        {
            get { return Game.players[1]; }
        }

        public virtual void Dispose()
        {
            Reset();
        }

        void Reset()
        {
            NetworkManager.Instance.Init();
            Game.isDemo = false;
            Game.multiplayerMode = false;
            // Settings are reloaded from the file before the menus are rebuilt, so menus show the
            // saved values and in-memory changes from the last test are dropped.
            Settings.Load();
            Screens.Options.Init();
            Screens.SkirmishMenu.Init();
            Screens.MultiplayerMenu.Init();
            Game.DoMenuInitialization();
        }

        protected static ScreenManager Screens
        {
            get { return ScreenManager.Instance; }
        }

        protected static PopupNotification Popup
        {
            get { return PopupNotification.instance; }
        }

        protected static IEnumerable<UIObject> All(Screen screen)
        {
            // Depth-first order: each element comes before its inner elements, and siblings keep
            // their order.
            return screen.elements.SelectMany(Walk);
        }

        static IEnumerable<UIObject> Walk(UIObject o)
        {
            return new[] { o }.Concat(o.InnerElements.SelectMany(Walk));
        }

        protected static Button Find(Screen screen, UIID.ID id)
        {
            // First throws if no button has the ID, which fails the test at the lookup.
            return All(screen).OfType<Button>().First(b => b.ID == id);
        }

        protected static Switcher FindSwitcher(Screen screen, UIID.ID id)
        {
            return All(screen).OfType<Switcher>().First(s => s.ID == id);
        }

        // The text a switcher shows, and a click on its arrows until it shows the wanted one.
        protected static string Shown(Switcher s)
        {
            // Single throws unless the switcher holds exactly one label.
            return s.InnerElements.OfType<Label>().Single().param;
        }

        protected static void Choose(Switcher s, string option)
        {
            // At most one full cycle of right-arrow clicks. With options A, B, C shown at A,
            // choosing C takes two clicks; an absent option ends the loop and fails the assert.
            for (int i = 0; i < s.options.Count && Shown(s) != option; i++)
            {
                s.InnerElements.OfType<Button>().First(b => b.ID == UIID.ID.SwitcherRight).DoAction();
            }
            Assert.Equal(option, Shown(s));
        }

        protected static string PopupText
        {
            // Relies on the popup's layout: its first inner element is the message label, and the
            // title label sits inside the second.
            get { return ((Label)Popup.InnerElements[0]).param; }
        }

        protected static string PopupTitle
        {
            get { return ((Label)Popup.InnerElements[1].InnerElements[0]).param; }
        }

        protected void Click(UIID.ID id)
        {
            Find(Screens.currentScreen, id).DoAction();
        }

        protected void Run(float seconds, float step = 0.1f)
        {
            // The step count is rounded: Run(1) takes ten 0.1 s steps, while Run(0.04) takes none.
            for (int i = (int)Math.Round(seconds / step); i > 0; i--)
            {
                Game.Step(step);
            }
        }

        /// <summary>
        /// Always starts on a random level; only the difficulty can be chosen.
        /// </summary>
        protected void StartSkirmish(string difficulty = "Medium")
        {
            Click(UIID.ID.Skirmish);
            Choose(FindSwitcher(Screens.SkirmishMenu, UIID.ID.DifficultySwitcher), difficulty);
            Choose(FindSwitcher(Screens.SkirmishMenu, UIID.ID.SkirmishLevelSwitcher), "Random");
            Click(UIID.ID.SkirmishPlayButton);
        }
    }
}
