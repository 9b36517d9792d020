/*
 * Runs the menus with the demo flag set and checks what the demo allows. The difficulty switcher
 * offers only Very Easy and Easy and the setting becomes VeryEasy. The level switcher offers only
 * the demo level and its arrows are disabled. Multiplayer and New Level are disabled while
 * Skirmish stays usable, and playing starts the countdown on one fixed seed. Exit switches to the
 * nag-screen slot in pause-menu mode.
 */
using System.Collections.Generic;
using System.Linq;
using LSystemSpace;
using Microsoft.Xna.Framework;
using Xunit;

namespace StarTwine.Tests
{
    public class DemoTests : GameTest
    {
        public DemoTests(GameFixture fixture) : base(fixture)
        {
            // Set after the base constructor's Reset, which clears the flag, so every test in this
            // class runs as the demo; the base Dispose clears it again.
            Game.isDemo = true;
        }

        static Switcher NewSwitcher(UIID.ID id, params string[] options)
        {
            return new Switcher(Vector2.Zero, new Vector2(300, 50), UIObject.HAlign.Left, UIObject.VAlign.Top, id, options.ToList());
        }

        static Button NewButton(UIID.ID id)
        {
            return new Button(Vector2.Zero, new Vector2(250, 65), UIObject.HAlign.Center, UIObject.VAlign.Center, id, "button", "buttonmouseover", "buttonpressed",
                new List<UIObject> { new Label(Vector2.Zero, UIObject.HAlign.Center, UIObject.VAlign.Center, "") });
        }

        [Fact]
        public void DemoOffersOnlyItsChoicesAndPlaysTheDemoLevel()
        {
            // Starting from Hard lets the VeryEasy check below show that the demo changed the
            // setting rather than leaving it as it was.
            Settings.Instance.DIFFICULTY = HeuristicAIplayer.Difficulty.Hard;
            Switcher difficulty = NewSwitcher(UIID.ID.DifficultySwitcher, HeuristicAIplayer.DifficultyNames);
            Switcher level = NewSwitcher(UIID.ID.SkirmishLevelSwitcher, "Random", "Custom");
            Button multiplayer = NewButton(UIID.ID.Multiplayer), newLevel = NewButton(UIID.ID.NewLevel), skirmish = NewButton(UIID.ID.Skirmish);
            foreach (Button b in new[] { multiplayer, newLevel, skirmish })
            {
                // Each button gets one Update before its disabled flag is read.
                b.Update(0);
            }

            Assert.Equal(new[] { "Very Easy", "Easy" }, difficulty.options);
            Assert.Equal(HeuristicAIplayer.Difficulty.VeryEasy, Settings.Instance.DIFFICULTY);
            Assert.Equal(new[] { "Demo Level" }, level.options);
            Assert.All(level.InnerElements.OfType<Button>(), arrow => Assert.True(arrow.disabled));
            Assert.True(multiplayer.disabled);
            Assert.True(newLevel.disabled);
            Assert.False(skirmish.disabled);

            // Both clicks act on whatever screen is current; with only the demo level on offer,
            // Play must load the single fixed seed checked next.
            Click(UIID.ID.Skirmish);
            Click(UIID.ID.SkirmishPlayButton);
            Assert.Equal(866431349, Game.param.seed);
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
        }

        [Fact]
        public void ExitInTheDemoShowsTheNagScreen()
        {
            Click(UIID.ID.Exit);

            Assert.Same(Screens.NagScreen, Screens.currentScreen);
            Assert.Equal(LSystemGame.UIMode.PauseMenu, Game.uiMode);
            Assert.Null(Screens.NagScreen); // built only when the game starts as the demo
        }
    }
}
