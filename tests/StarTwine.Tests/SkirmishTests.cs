/*
 * xUnit scenarios that drive skirmish games through the GameTest base: each test starts a
 * skirmish, often runs the countdown to its end, then steps the simulation and checks players,
 * energy, turret targeting or the end screens. Time passes only through Game.Step, Game.Frame and
 * Run calls, so all results are deterministic in simulated seconds rather than wall time. Several
 * tests change state directly, such as setting energy or health, to reach a case quickly.
 */
using System;
using System.Diagnostics;
using System.Linq;
using LSystemSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace StarTwine.Tests
{
    public class SkirmishTests : GameTest
    {
        /// <summary>
        /// Logs timing for the long AI game.
        /// </summary>
        readonly ITestOutputHelper output;

        public SkirmishTests(GameFixture fixture, ITestOutputHelper output) : base(fixture)
        {
            this.output = output;
        }

        /// <summary>
        /// Steps in 0.1 s increments with no upper bound; it returns only once countdownDone is
        /// set.
        /// </summary>
        void Countdown()
        {
            while (!Game.countdownDone)
            {
                Game.Step(0.1f);
            }
        }

        /// <summary>
        /// Reads the AI's difficulty from its only non-public instance field of type Difficulty;
        /// Single throws if there are zero or several such fields.
        /// </summary>
        static object DifficultyOf(Player ai)
        {
            return typeof(HeuristicAIplayer).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .Single(f => f.FieldType == typeof(HeuristicAIplayer.Difficulty)).GetValue(ai);
        }

        [Fact]
        public void PlayStartsARandomLevelAgainstTheAIAfterACountdown()
        {
            StartSkirmish("Hard");

            Assert.Equal(HeuristicAIplayer.Difficulty.Hard, Settings.Instance.DIFFICULTY);
            Assert.Equal("UserPlayer", User.GetType().Name);
            Assert.Equal(HeuristicAIplayer.Difficulty.Hard, DifficultyOf(Assert.IsType<HeuristicAIplayer>(Enemy)));
            foreach (Player p in Game.players)
            {
                // Each player starts with exactly one energy node and one defender.
                Assert.Single(p.entities[Entity.ENERGY_NODE]);
                Assert.Single(p.entities[Entity.DEFENDER]);
            }
            // The new level's seed goes to the front of the recently played list.
            Assert.Equal(Game.param.seed, SavedLevels.Instance.RecentlyPlayed[0]);
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
            Game.Step(0.1f, true);
            // Together, the times passed here (0.1 + 9.4 s still on the countdown, then 1 + 0.1 s
            // more on the HUD) bracket the countdown's length.
            Run(9.4f);
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
            Run(1f);
            Game.Step(0.1f, true);
            Assert.Same(Screens.HUD, Screens.currentScreen);
            Assert.True(Game.countdownDone);
        }

        [Fact]
        public void BuildingCostsEnergyAndWithoutEnoughNothingIsBuilt()
        {
            StartSkirmish();
            // With 60 energy, the first node leaves 10, so a node costs 50 here; the second try
            // with 10 fails, changes nothing and logs a message.
            User.energy = 60;

            Assert.True(User.buildEntity(Entity.ENERGY_NODE, Game.avatar.vertex.Position));
            Assert.Equal(10f, User.energy);
            Assert.Equal(2, User.entities[Entity.ENERGY_NODE].Count);

            Assert.False(User.buildEntity(Entity.ENERGY_NODE, Game.avatar.vertex.Position));
            Assert.Equal(10f, User.energy);
            Assert.Equal(2, User.entities[Entity.ENERGY_NODE].Count);
            Assert.Equal("Not enough energy", ((Label)Screens.log.InnerElements.Last()).param);
        }

        [Fact]
        public void IncomeGrowsWithEnergyNodesUpToMaxIncome()
        {
            StartSkirmish();
            Countdown();
            // Measures the energy gained over one simulated second.
            Func<float> incomeOverOneSecond = () =>
            {
                float before = User.energy;
                Run(1f);
                return User.energy - before;
            };
            // Places nodes at the end points of every seventh edge from 0 until the user owns 3,
            // counting the starting node; the second loop starts at 1 so it uses other edges.
            for (int i = 0; User.entities[Entity.ENERGY_NODE].Count < 3; i += 7)
            {
                User.createEntity(Entity.ENERGY_NODE, Game.lsystem.edges[i][1], true);
            }
            Assert.Equal(3f, incomeOverOneSecond(), 3);

            for (int i = 1; User.entities[Entity.ENERGY_NODE].Count < 14; i += 7)
            {
                User.createEntity(Entity.ENERGY_NODE, Game.lsystem.edges[i][1], true);
            }
            // 14 nodes give 12 per second, not 14, so income stops growing at its maximum; both
            // checks allow three decimal places.
            Assert.Equal(12f, incomeOverOneSecond(), 3);
        }

        [Fact]
        public void TurretTargetsTheClosestEnemyStructureWhenACloserOneIsBuilt()
        {
            StartSkirmish();
            // Gives both sides plenty of energy so no build is refused for cost.
            Enemy.energy = User.energy = 1000;
            Enemy.buildEntity(Entity.TURRET, Enemy.entities[Entity.ENERGY_NODE][0].vertex.Position);
            Turret turret = (Turret)Enemy.entities[Entity.TURRET].Single();
            StrongEntity first = turret.currentTarget;
            Assert.Contains(first, User.entities.SelectMany(l => l));
            // The first target must be as close as the nearest user entity, compared by squared
            // distance.
            float range = turret.distanceSquared(User.entities.SelectMany(l => l).OrderBy(turret.distanceSquared).First());
            Assert.Equal(range, turret.distanceSquared(first));
            // Picks the edge end point whose squared distance to the turret is nearest share² ×
            // range. For example, share 0.4 aims for 0.16 × range, which is 0.4 times the first
            // target's distance.
            Func<float, Vector3> at = share => Game.lsystem.edges.Select(e => e[1])
                .OrderBy(p => Math.Abs(Vector3.DistanceSquared(p, turret.vertex.Position) - share * share * range)).First();

            User.buildEntity(Entity.ENERGY_NODE, at(0.4f));
            Entity closer = User.entities[Entity.ENERGY_NODE].Last();
            // Building a closer node switches the target, and numTimesTargeted moves with it: 1
            // for the new node, 0 for the old one.
            Assert.Same(closer, turret.currentTarget);
            Assert.Equal(1, closer.numTimesTargeted);
            Assert.Equal(0, first.numTimesTargeted);

            // A defender at 0.7 of the distance is farther than the current target, so the target
            // stays put.
            User.buildEntity(Entity.DEFENDER, at(0.7f));
            Assert.Same(closer, turret.currentTarget);
        }

        [Fact]
        public void VictoryWhenTheEnemyNodesAreGoneAndRestartReplaysTheSameLevel()
        {
            StartSkirmish();
            Countdown();
            // Saved to show that Restart rebuilds the same level geometry.
            int seed = Game.param.seed;
            Vector3 firstEdge = Game.lsystem.edges[0][1];
            foreach (StrongEntity node in Enemy.entities[Entity.ENERGY_NODE])
            {
                // One step after every enemy node falls below zero health ends the game as a win.
                node.health = -1;
            }
            Game.Step(0.1f);

            Assert.True(Game.gameOver && Game.youWin);
            Assert.Same(Screens.VictoryScreen, Screens.currentScreen);

            // Restart keeps the seed, resets gameOver, gives the enemy a single node again and
            // returns to the countdown.
            Click(UIID.ID.Restart);
            Assert.Equal(seed, Game.param.seed);
            Assert.Equal(firstEdge, Game.lsystem.edges[0][1]);
            Assert.False(Game.gameOver);
            Assert.Single(Enemy.entities[Entity.ENERGY_NODE]);
            Assert.Same(Screens.CountdownScreen, Screens.currentScreen);
        }

        [Fact]
        public void DefeatWhenTheUserNodesAreGoneShowsATipAndExitReturnsToTheMainMenu()
        {
            StartSkirmish();
            Countdown();
            ((StrongEntity)User.entities[Entity.ENERGY_NODE].Single()).health = -1;
            Game.Step(0.1f);

            Assert.True(Game.gameOver);
            Assert.False(Game.youWin);
            Assert.Same(Screens.DefeatScreen, Screens.currentScreen);
            // Exactly one element must be a UsefulTip, found by type name.
            UIObject tip = Screens.DefeatScreen.elements.Single(e => e.GetType().Name == "UsefulTip");
            Assert.StartsWith("Tip:", ((Label)tip.InnerElements[0]).param);

            // Exiting clears the player list and switches the UI mode back to the main menu.
            Click(UIID.ID.ExitToMain);
            Assert.Same(Screens.MainMenu, Screens.currentScreen);
            Assert.Empty(Game.players);
            Assert.Equal(LSystemGame.UIMode.MainMenu, Game.uiMode);
        }

        [Fact]
        public void SurrenderFromThePauseMenuIsADefeat()
        {
            StartSkirmish();
            Countdown();
            // A frame with Escape pressed opens the pause menu.
            Game.Frame(0.1f, Game.Mouse(ButtonState.Released), Keys.Escape);
            Assert.Same(Screens.PauseMenu, Screens.currentScreen);

            Click(UIID.ID.SurrenderButton);
            Game.Step(0.1f);
            Assert.Same(Screens.DefeatScreen, Screens.currentScreen);
            // The user's node is still standing, so the defeat comes from surrendering, not from
            // losing nodes.
            Assert.Single(User.entities[Entity.ENERGY_NODE]);
        }

        [Fact]
        public void VeryHardAIDefeatsAnIdleUserWithinTwentyMinutes()
        {
            Stopwatch clock = Stopwatch.StartNew();
            StartSkirmish("Very Hard");
            // Capped at 20 × 60 = 1200 s of game time, which is at most 12000 steps of 0.1 s.
            while (!Game.gameOver && Game.totalLevelTime < 20 * 60)
            {
                Game.Step(0.1f);
            }
            output.WriteLine("defeated after {0:F0} s of game time, {1} ms", Game.totalLevelTime, clock.ElapsedMilliseconds);

            Assert.True(Game.gameOver);
            Assert.False(Game.youWin);
            // The screen is checked only after one more step following gameOver.
            Game.Step(0.1f);
            Assert.Same(Screens.DefeatScreen, Screens.currentScreen);
        }
    }
}
