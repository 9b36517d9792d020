/*
 * Tests the custom-level browser, reached from the skirmish menu by choosing Custom and pressing
 * Play. Each navigation is followed by one drawn frame before the visible LevelThumbnails are
 * read. The tests check the page of four thumbnails, choosing and playing a level, the random,
 * favourites and recently played tabs with paging, and saving. They also check going back, and how
 * the recently played list orders and removes repeats.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LSystemSpace;
using Xunit;

namespace StarTwine.Tests
{
    public class LevelBrowserTests : GameTest
    {
        public LevelBrowserTests(GameFixture fixture) : base(fixture)
        {
        }

        static LevelBrowser Browser
        {
            get { return LevelBrowser.Instance; }
        }

        static List<LevelThumbnail> Thumbnails
        {
            get { return All(Screens.LevelSelectScreen).OfType<LevelThumbnail>().ToList(); }
        }

        void OpenBrowser()
        {
            Click(UIID.ID.Skirmish);
            Choose(FindSwitcher(Screens.SkirmishMenu, UIID.ID.SkirmishLevelSwitcher), "Custom");
            Click(UIID.ID.SkirmishPlayButton);
            // The frame is drawn as well as updated before the thumbnails are inspected; the first
            // test expects their textures loaded after it.
            Game.Step(1 / 60f, true);
        }

        void Tab(LevelBrowser.Mode mode)
        {
            // Single requires exactly one tab for each mode.
            All(Screens.LevelSelectScreen).OfType<LevelBrowserTab>().Single(t => t.mode == mode).DoAction();
            Game.Step(1 / 60f, true);
        }

        [Fact]
        public void CustomLevelIsChosenInTheBrowserAndPlayed()
        {
            OpenBrowser();
            Assert.Same(Screens.LevelSelectScreen, Screens.currentScreen);
            Assert.Equal(LSystemGame.UIMode.LevelBrowser, Game.uiMode);
            // A page shows four levels.
            Assert.Equal(4, Thumbnails.Count);
            Assert.All(Thumbnails, t => Assert.True(t.hasLoadedTexture));

            LevelThumbnail second = Thumbnails[1];
            second.DoAction();
            Assert.Equal(second.seed, Browser.selectedSeed);
            Click(UIID.ID.CustomPlayButton);

            Assert.Equal(second.seed, Game.param.seed);
            Assert.Equal(second.seed, SavedLevels.Instance.RecentlyPlayed[0]);
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
        }

        [Fact]
        public void TabsListRandomSavedAndRecentLevelsAndDownScrollsByAPage()
        {
            SavedLevels.Instance.SaveLevel(111);
            // Saving opens the notification popup; it is dismissed through LevelSelectScreen's OK
            // button before the browser is opened.
            Find(Screens.LevelSelectScreen, UIID.ID.NotificationOkButton).DoAction();
            OpenBrowser();
            List<int> random = Thumbnails.Select(t => t.seed).ToList();
            // The first page of the random tab is the first four entries of levelList.
            Assert.Equal(Browser.levelList.Take(4), random);

            Click(UIID.ID.CustomDownButton);
            Game.Step(1 / 60f, true);
            Assert.Equal(Browser.levelList.Skip(4).Take(4), Thumbnails.Select(t => t.seed));
            // The second page shares no seed with the first.
            Assert.Empty(random.Intersect(Thumbnails.Select(t => t.seed)));
            Assert.False(Find(Screens.LevelSelectScreen, UIID.ID.CustomUpButton).disabled);

            Tab(LevelBrowser.Mode.Favorites);
            Assert.Equal(SavedLevels.Instance.Saved.Take(4), Thumbnails.Select(t => t.seed));
            // Here and in the save test below, the most recently saved level comes first in Saved.
            Assert.Equal(111, Thumbnails[0].seed);
            Tab(LevelBrowser.Mode.RecentlyPlayed);
            Assert.Equal(SavedLevels.Instance.RecentlyPlayed.Take(4), Thumbnails.Select(t => t.seed));
            Click(UIID.ID.CustomBackButton);
        }

        [Fact]
        public void SaveKeepsTheSelectedLevelInSavedLevelsFile()
        {
            OpenBrowser();
            Thumbnails[2].DoAction();
            int seed = Browser.selectedSeed;
            Click(UIID.ID.CustomSaveButton);

            Assert.False(Popup.hidden);
            Assert.Equal("The level has been saved.", PopupText);
            // Checked both as raw XML text in the file and by loading the file back.
            Assert.Contains("<int>" + seed + "</int>", File.ReadAllText(GameFixture.DataFile("SavedLevels.xml")));
            Assert.Equal(seed, SavedLevels.Load().Saved[0]);
            Click(UIID.ID.NotificationOkButton);
            Assert.True(Popup.hidden);
            Click(UIID.ID.CustomBackButton);
        }

        [Fact]
        public void BackReturnsToTheSkirmishMenu()
        {
            OpenBrowser();
            Click(UIID.ID.CustomBackButton);

            Assert.Same(Screens.SkirmishMenu, Screens.currentScreen);
            Assert.Equal(LSystemGame.UIMode.MainMenu, Game.uiMode);
            Assert.Null(Browser.levelPreview.lsystem);
        }

        [Fact]
        public void RecentlyPlayedPutsEachPlayedLevelFirstAndOnlyOnce()
        {
            foreach (int seed in new[] { 5, 7, 5 })
            {
                // Playing 5, 7, 5 leaves 5 at the front and only once, so a replay moves an entry
                // instead of adding a copy; the Load check shows the order was written to disk.
                Game.InitializeLevel(false, false, null, seed);
            }

            Assert.Equal(new[] { 5, 7 }, SavedLevels.Instance.RecentlyPlayed.Take(2));
            Assert.Single(SavedLevels.Instance.RecentlyPlayed, 5);
            Assert.Equal(new[] { 5, 7 }, SavedLevels.Load().RecentlyPlayed.Take(2));
        }
    }
}
