using System.Diagnostics;
using System.IO;
using LSystemSpace;
using Xunit;
using Xunit.Abstractions;

namespace StarTwine.Tests
{
    public class SmokeTests : GameTest
    {
        readonly ITestOutputHelper output;

        public SmokeTests(GameFixture fixture, ITestOutputHelper output) : base(fixture)
        {
            this.output = output;
        }

        [Fact]
        public void Smoke()
        {
            Assert.Same(Screens.MainMenu, Screens.currentScreen);
            Click(UIID.ID.Skirmish);
            Settings.Instance.DIFFICULTY = HeuristicAIplayer.Difficulty.VeryHard;
            Click(UIID.ID.SkirmishPlayButton);
            Stopwatch sw = Stopwatch.StartNew();
            int frames = 0;
            while (!Game.gameOver && Game.totalLevelTime < 1200)
            {
                Game.Step(0.1f, false);
                frames++;
                if (frames % 600 == 0)
                {
                    output.WriteLine(Game.totalLevelTime + " " + sw.Elapsed + " ai " + string.Join(",", Game.players[1].entities.ConvertAll(l => l.Count)) + " user " + string.Join(",", Game.players[0].entities.ConvertAll(l => l.Count)));
                }
            }
            output.WriteLine("end " + Game.totalLevelTime + " " + sw.Elapsed + " win " + Game.youWin + " " + Game.gameOver);
            output.WriteLine(string.Join(" ", Directory.GetFiles(GameFixture.ConfigDir, "*", SearchOption.AllDirectories)));
        }
    }
}
