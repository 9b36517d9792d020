/*
 * Plays the tutorial level through the GameTest base one objective at a time, at 30 simulated
 * frames per second. Play runs a per-objective action until that objective is complete, dismissing
 * each popup as it appears and recording its title. The full run then checks that the recorded
 * titles match the first eleven objectives in order and end with a victory popup. A second test
 * checks that the build menu refuses everything at the tutorial's start.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using LSystemSpace;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Xunit.Abstractions;

namespace StarTwine.Tests
{
    public class TutorialTests : GameTest
    {
        const float Frame = 1 / 30f;
        readonly ITestOutputHelper output;
        /// <summary>
        /// Popup titles in the order shown, gathered across every Play call in a test.
        /// </summary>
        readonly List<string> popups = new List<string>();

        public TutorialTests(GameFixture fixture, ITestOutputHelper output) : base(fixture)
        {
            this.output = output;
        }

        // Plays frames until the objective is complete, pressing OK on each popup as it shows.
        void Play(int objective, Action act, float maxSeconds = 600)
        {
            Objective o = Game.level.objectiveList[objective];
            // t advances on every pass, popup dismissals included, so the default 600 s allows
            // 18000 passes before the assert fails with the objective's title.
            for (float t = 0; !o.complete; t += Frame)
            {
                Assert.True(t < maxSeconds, o.infoTitle + " not complete after " + maxSeconds + " s");
                if (!Popup.hidden)
                {
                    popups.Add(PopupTitle);
                    Find(Screens.HUD, UIID.ID.NotificationOkButton).DoAction();
                }
                else
                {
                    // Runs only while no popup shows, so the game is not driven while a popup
                    // waits.
                    act();
                }
            }
            output.WriteLine("{0} done at {1:F1} s", o.infoTitle, Game.totalLevelTime);
        }

        void Step()
        {
            Game.Step(Frame);
        }

        /// <summary>
        /// Uses the radial slot only while the count is below upTo and the cost is affordable, but
        /// steps either way so energy keeps accumulating between builds.
        /// </summary>
        void Build(int radialIndex, int entity, int upTo)
        {
            if (User.entities[entity].Count < upTo && User.energy >= Entity.costs[entity])
            {
                Game.BuildFromMenu(radialIndex);
            }
            Step();
        }

        /// <summary>
        /// Zeroing the speed keeps the teleported avatar where it was placed.
        /// </summary>
        void MoveAvatar(Vector3 to)
        {
            Game.avatar.vertex.Position = to;
            Game.avatar.speed = Vector3.Zero;
        }

        [Fact]
        public void TutorialIsPlayedObjectiveByObjectiveToVictory()
        {
            Stopwatch clock = Stopwatch.StartNew();
            Click(UIID.ID.Tutorial);
            Assert.Same(Level.TutorialLevel, Game.level);
            Assert.Same(Screens.HUD, Screens.currentScreen);
            Assert.Equal("DefensiveAIplayer", Enemy.GetType().Name);
            Vector3 home = Game.avatar.vertex.Position;

            Play(0, Step);
            // Objective 1 is driven by frames whose mouse state is built from Released and then
            // Pressed.
            Play(1, () => Game.Frame(Frame, Game.Mouse(ButtonState.Released, ButtonState.Pressed)));
            Play(2, () => { MoveAvatar(Enemy.entities[Entity.ENERGY_NODE][0].vertex.Position); Step(); });
            Play(3, Step);
            Play(4, () => { MoveAvatar(home); Step(); });
            Play(5, () => Build(0, Entity.ENERGY_NODE, 1));
            Play(6, () => Build(0, Entity.ENERGY_NODE, 5));
            Play(7, () => Build(3, Entity.DEFENDER, 1));
            Play(8, () => Build(4, Entity.BLACK_HOLE, 1));
            // Read after objective 8; the enemy must own exactly one turret.
            Vector3 enemyTurret = Enemy.entities[Entity.TURRET].Single().vertex.Position;
            // The turrets are built at 80% of the way from home to the enemy turret, up to three
            // of them.
            Play(9, () => { MoveAvatar(Vector3.Lerp(home, enemyTurret, 0.8f)); Build(1, Entity.TURRET, 3); });
            Play(10, () => { MoveAvatar(home); Build(2, Entity.MISSILE_TURRET, 1); });
            // Steps for up to 600 frames (20 s) while waiting for the next popup.
            for (int i = 0; i < 600 && Popup.hidden; i++)
            {
                Step();
            }
            output.WriteLine("{0} ms", clock.ElapsedMilliseconds);
            Assert.Equal(Game.level.objectiveList.Take(11).Select(o => o.infoTitle), popups);
            Assert.Equal("Victory!", PopupTitle);
            Find(Screens.HUD, UIID.ID.NotificationOkButton).DoAction();
            Assert.Same(Screens.MainMenu, Screens.currentScreen);
        }

        [Fact]
        public void BuildMenuRefusesWhatTheCurrentObjectiveLocks()
        {
            Click(UIID.ID.Tutorial);
            // Every radial slot starts locked, so building from slot 0 adds no node, leaves energy
            // at 100 and keeps the game in play.
            Assert.True(RadialMenu.Instance.locked.All(locked => locked));

            Game.BuildFromMenu(0);
            Assert.Empty(User.entities[Entity.ENERGY_NODE]);
            Assert.Equal(100f, User.energy);
            Assert.Equal(LSystemGame.UIMode.InGame, Game.uiMode);
        }
    }
}
