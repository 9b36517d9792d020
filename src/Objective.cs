/*
 * A tutorial step that first waits out a delay, then shows its popup and on-screen prompt. From
 * then on it checks a win condition chosen by id against the live game each frame. Update drives
 * both phases: while timed it adds up time and calls TimedInit once the delay has passed, and
 * afterwards it switches on id. Init returns the step to its waiting phase, clearing completion,
 * time and progress. The conditions read players 0 and 1 of the game by fixed index.
 */
using System;
using Microsoft.Xna.Framework;
namespace LSystemSpace
{
    public class Objective
    {
        public float delay;
        public bool complete;
        public string info;
        public string infoTitle;
        public string prompt;
        private bool victory;

        public float progress;

        /// <summary>
        /// Starts true, so a new objective waits out its delay before TimedInit; TimedInit clears
        /// it and Init sets it again.
        /// </summary>
        bool isTimed = true;
        public float currentTime;
        /// <summary>
        /// Handed to the radial menu when the objective activates; null leaves the menu's current
        /// locks as they are.
        /// </summary>
        public bool[] lockedItems;
        /// <summary>
        /// When set, the objective completes on the frame it activates, for steps that only show a
        /// message.
        /// </summary>
        public bool instantFinish;

        public enum ObjectiveID
        {
            None = 0,
            OpenMap = 1,
            MoveToEnemy=2,
            MoveToBase=3,
            BuildAnEnergyNode=4,
            BuildEnergyNodes=5,
            BuildDefender=6,
            BuildBlackHole = 7,
            DestroyTurret =8,
            DestroyEnemyBase = 9,
        }

        public ObjectiveID id;

        public Objective(string infoTitle, string info, string prompt, float delay, bool instantFinish, bool victory, ObjectiveID id, bool[] lockedItems = null)
        {
            this.info = info;
            this.infoTitle = infoTitle;
            this.prompt = prompt;
            this.delay = delay;
            this.id = id;
            this.lockedItems =lockedItems;
            this.instantFinish = instantFinish;
            this.victory = victory;
        }

        public void Update(float deltaT)
        {

            if(isTimed)
            {
                currentTime += deltaT;
                // Condition checks start on the Update after the one that ran TimedInit, never on
                // the same frame.
                if (currentTime >= delay && isTimed)
                    TimedInit();
            }
            else
            {
                switch (id) //check completion  of objective if it's not set
                {
                    case ObjectiveID.OpenMap:
                        {
                            // Map mode must have been on for one second in total; progress is not
                            // reset when the map closes, so two half-second views also count.
                            if (LSystemGame.instance.mapMode)
                            {
                                progress += deltaT;
                                if (progress >= 1)
                                {
                                    complete = true;
                                }
                            }
                        }
                        break;
                    case ObjectiveID.MoveToEnemy:
                        {
                            // A squared distance below 2500 means within 50 units of player 1's
                            // first energy node.
                            if (Vector3.DistanceSquared(LSystemGame.instance.avatar.vertex.Position, LSystemGame.instance.players[1].entities[Entity.ENERGY_NODE][0].vertex.Position) < 2500)
                            {
                                complete = true;
                            }
                        }
                        break;
                    case ObjectiveID.MoveToBase:
                        {
                            // Within 90 units of the tutorial level's first spawn position.
                            if (Vector3.DistanceSquared(LSystemGame.instance.avatar.vertex.Position, Level.TutorialLevel.spawnPositions[0].position) < 90*90)
                            {
                                complete = true;
                            }
                        }
                        break;
                    case ObjectiveID.BuildAnEnergyNode:
                        {
                            if (LSystemGame.instance.players[0].entities[Entity.ENERGY_NODE].Count >= 1)
                            {
                                complete = true;
                            }
                        }
                        break;
                    case ObjectiveID.BuildEnergyNodes:
                        {
                           
                            // The goal is five nodes and the prompt counts down what remains, e.g.
                            // 2 built shows "Build 3 more"; at exactly 4 a singular wording is
                            // used.
                            if (LSystemGame.instance.players[0].entities[Entity.ENERGY_NODE].Count >= 5)
                            {
                                complete = true;
                                OnScreenPrompt.instance.hidden = true;
                            }
                            else if (LSystemGame.instance.players[0].entities[Entity.ENERGY_NODE].Count >= 4)
                            {
                                OnScreenPrompt.instance.setPrompt("Click the left mouse button to build more Energy Nodes\n                 Build 1 more Energy Node.");
                            }
                            else
                            {
                                OnScreenPrompt.instance.setPrompt("Click the left mouse button to build more Energy Nodes\n                Build " + (5 - LSystemGame.instance.players[0].entities[Entity.ENERGY_NODE].Count) + " more Energy Nodes.");
                            }
                        }
                        break;
                    case ObjectiveID.BuildDefender:
                        {
                            // Progress grows only while player 0 owns a defender, so the turret
                            // appears after two seconds of owning one.
                            if (LSystemGame.instance.players[0].entities[Entity.DEFENDER].Count >= 1)
                            {
                                progress += deltaT;
                            }
                            if (progress >= 2)
                            {
                                // Player 1's turret goes to a fixed spot, unless player 0's first
                                // defender already has that spot in range, in which case a second
                                // fixed spot is used.
                                if (Vector3.DistanceSquared(new Vector3(237, 188, 178), LSystemGame.instance.players[0].entities[Entity.DEFENDER][0].vertex.Position) <= Defender.rangeSquared)
                                {
                                    LSystemGame.instance.players[1].buildEntity(Entity.TURRET, new Vector3(484, 411, 151));
                                }
                                else
                                {
                                    LSystemGame.instance.players[1].buildEntity(Entity.TURRET, new Vector3(237, 188, 178));
                                }
                                complete = true;
                                // Pushing progress down to −100 means 102 more seconds would be
                                // needed before this branch could build another turret if Update
                                // keeps running.
                                progress = -100;
                            }
                        }
                        break;
                    case ObjectiveID.BuildBlackHole:
                        {
                            // Completes once any of player 0's black holes reports a hit; the cast
                            // expects every entity in that list to be a BlackHole.
                            foreach (Entity e in LSystemGame.instance.players[0].entities[(int)LSystemGame.EntityID.BlackHole])
                            {
                                if (((BlackHole)e).hasBeenHit)
                                {
                                    complete = true;
                                }
                            }
                        }
                        break;
                    case ObjectiveID.DestroyTurret:
                        {
                            // Player 0 must own at least one turret and player 1 must have none
                            // left.
                            if (LSystemGame.instance.players[0].entities[(int)LSystemGame.EntityID.Turret].Count >= 1 && LSystemGame.instance.players[1].entities[(int)LSystemGame.EntityID.Turret].Count == 0)
                            {
                                complete = true;
                            }
                        }
                        break;
                    case ObjectiveID.DestroyEnemyBase:
                        {
                            // Completes when player 1 has no Node entities left.
                            if (LSystemGame.instance.players[1].entities[(int)LSystemGame.EntityID.Node].Count == 0)
                            {
                                complete = true;
                            }
                        }
                        break;
                }
            }
            
        }

        public void TimedInit()
        {
            isTimed = false;

            if (info != null)
            {
                PopupNotification.instance.ShowNotification(infoTitle, info, victory);
            }
            if (prompt != null)
            {
                OnScreenPrompt.instance.setPrompt(prompt);
            }
            else
            {
                OnScreenPrompt.instance.setPrompt("");
            }
            if (lockedItems != null)
            {
                // The menu receives this objective's own array reference, not a copy.
                LSystemSpace.RadialMenu.Instance.locked = lockedItems;
            }
            if (instantFinish)
            {
                complete = true;
            }
            switch (id)
            {
                case ObjectiveID.BuildAnEnergyNode:
                    {
                        LSystemGame.instance.lastBuilt = 3;
                    }
                    break;
            }
        }

        /// <summary>
        /// Only timing and completion are reset; the prompt and menu locks change again only when
        /// TimedInit next runs.
        /// </summary>
        public void Init()
        {
            complete = false;
            isTimed = true;
            currentTime = 0;
            progress = 0;
        }
    }
}
