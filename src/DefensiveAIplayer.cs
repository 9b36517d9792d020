/*
 * A computer opponent that answers attacks by queuing Black Holes on its own Nodes and Defenders
 * that are under heavy fire. It builds them one at a time, each after a random delay. Update lets
 * the base player update first, then calls makeDecision. The reaction timer only counts down while
 * the item at the head of the queue can be built. The two queues are filled and drained together,
 * so the nth type always pairs with the nth position.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Collections.Generic;

namespace LSystemSpace
{
    public class DefensiveAIplayer : Player
    {
        /// <summary>
        /// Static, so every AI player draws from one shared random sequence.
        /// </summary>
        public static Random r = new Random();

        private float minReactionTime = 0.5f, maxReactionTime = 2f;
        private float timeUntilReaction;

        protected Queue<int> entitiesToBuild;
        protected Queue<Vector3> positionsToBuild;

        public DefensiveAIplayer(float startingEnergy, LSystemGame parent, String name, String possessiveName, Color color)
            : base(startingEnergy, parent, name, possessiveName, color)
        {
            this.entitiesToBuild = new Queue<int>();
            this.positionsToBuild = new Queue<Vector3>();

            // The delay is uniform between 0.5 and 2 seconds; e.g. NextDouble 0.4 gives 0.5 + 0.4
            // × 1.5 = 1.1.
            timeUntilReaction = minReactionTime + (float)r.NextDouble() * (maxReactionTime - minReactionTime);
        }

        public override void Update(float deltaT)
        {
            base.Update(deltaT);

            this.makeDecision(deltaT);
            if (entitiesToBuild.Count > 0 && this.canBuildEntity(entitiesToBuild.Peek()))
            {
                timeUntilReaction -= deltaT;
                if (timeUntilReaction <= 0)
                {
                    this.buildEntity(entitiesToBuild.Dequeue(), positionsToBuild.Dequeue());
                    // Adding instead of assigning carries any time spent below zero into the next
                    // wait.
                    timeUntilReaction += minReactionTime + (float)r.NextDouble() * (maxReactionTime - minReactionTime);
                }
            }
        }

        public void makeDecision(float deltaT)
        {
            // New requests are gathered only when the queue is empty, so one whole batch is built
            // before the next is planned.
            if (entitiesToBuild.Count == 0)
            {
                //create Black Holes
                foreach (Entity node in entities[(int)LSystemGame.EntityID.Node])
                {
                    // A node qualifies when it was targeted at least twice and more than three
                    // times as often as it was protected; e.g. 4 targets with 1 protection
                    // qualifies (4 > 3), but 3 targets with 1 protection does not.
                    if(node.numTimesTargeted > 1 && node.numTimesTargeted > node.numTimesProtected*3)
                    {
                        entitiesToBuild.Enqueue((int)LSystemGame.EntityID.BlackHole);
                        positionsToBuild.Enqueue(node.vertex.Position);
                    }
                }

                foreach (Entity defender in entities[Entity.DEFENDER])
                {
                    if (defender.numTimesTargeted > 1 && defender.numTimesTargeted > defender.numTimesProtected * 3)
                    {
                        entitiesToBuild.Enqueue((int)LSystemGame.EntityID.BlackHole);
                        positionsToBuild.Enqueue(defender.vertex.Position);
                    }
                }
            }
        }
    }
}
