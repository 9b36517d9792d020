using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LSystemSpace;
using Microsoft.Xna.Framework;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StarTwine.Tests
{
    // The game with its protected frame methods opened to the tests.
    public class TestGame : LSystemGame
    {
        public void Start()
        {
            Initialize();
        }

        public void Step(float seconds, bool draw = true)
        {
            GameTime time = new GameTime(TimeSpan.Zero, TimeSpan.Zero, TimeSpan.Zero, TimeSpan.FromTicks((long)Math.Round(seconds * 1e7)));
            Update(time);
            if (draw)
            {
                Draw(time);
            }
        }
    }

    // One game for the whole run: its singletons are process-wide.
    public class GameFixture : IDisposable
    {
        public static readonly string ConfigDir = Path.Combine(Path.GetTempPath(), "startwine-tests-" + Guid.NewGuid().ToString("N"));
        public readonly TestGame Game;

        public GameFixture()
        {
            Directory.CreateDirectory(ConfigDir);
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
            Directory.Delete(ConfigDir, true);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture>
    {
    }

    // Base of every test class: starts each test at the main menu.
    [Collection("Game")]
    public abstract class GameTest
    {
        protected readonly TestGame Game;

        protected GameTest(GameFixture fixture)
        {
            Game = fixture.Game;
            NetworkManager.Instance.Init();
            Game.multiplayerMode = false;
            Game.DoMenuInitialization();
        }

        protected static ScreenManager Screens
        {
            get { return ScreenManager.Instance; }
        }

        // Every element of a screen, inner ones included.
        protected static IEnumerable<UIObject> All(Screen screen)
        {
            return screen.elements.SelectMany(Walk);
        }

        static IEnumerable<UIObject> Walk(UIObject o)
        {
            return new[] { o }.Concat(o.InnerElements.SelectMany(Walk));
        }

        protected static Button Find(Screen screen, UIID.ID id)
        {
            return All(screen).OfType<Button>().First(b => b.ID == id);
        }

        protected static Switcher FindSwitcher(Screen screen, UIID.ID id)
        {
            return All(screen).OfType<Switcher>().First(s => s.ID == id);
        }

        protected static string Shown(Switcher s)
        {
            return s.InnerElements.OfType<Label>().Single().param;
        }

        protected void Click(UIID.ID id)
        {
            Find(Screens.currentScreen, id).DoAction();
        }

        protected void Run(float seconds, float step = 0.1f, bool draw = false)
        {
            for (float t = 0; t < seconds - 1e-4f; t += step)
            {
                Game.Step(step, draw);
            }
        }
    }
}
