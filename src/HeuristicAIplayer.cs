using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    /// <summary>
    /// The skirmish AI: every so often it scores candidate positions on the threads for each kind of
    /// structure and queues the best choice for DefensiveAIplayer to build.
    /// </summary>
    public class HeuristicAIplayer : DefensiveAIplayer
    {
        public enum Difficulty { VeryEasy, Easy, Medium, Hard, VeryHard }

        public static string[] DifficultyNames = { "Very Easy", "Easy", "Medium", "Hard", "Very Hard" };

        /// <summary>
        /// All of these tables are indexed by (int)Difficulty and need five entries in enum order.
        /// </summary>
        static float[] thinkIntervals = { 10f, 6f, 4f, 2.5f, 1.5f };
        static float[] noises = { 0.8f, 0.5f, 0.3f, 0.1f, 0f };
        static int[] turretsPerTarget = { 2, 2, 3, 3, 4 };
        static int[] maxTurrets = { 3, 6, 12, 20, 40 };
        static int[] maxNodes = { 6, 9, 12, 12, 12 };
        static int[] numCandidates = { 6, 10, 15, 25, 40 };

        const float SAFETY_MARGIN = 15f, BASE_RADIUS = 150f;

        Difficulty difficulty;
        float timeUntilThink;
        bool hasBase;
        Vector3 basePos;
        Player enemy;
        List<StrongEntity> targets = new List<StrongEntity>();

        public HeuristicAIplayer(float startingEnergy, LSystemGame parent, string name, string possessiveName, Color color, Difficulty difficulty)
            : base(startingEnergy, parent, name, possessiveName, color)
        {
            this.difficulty = difficulty;
        }

        public override void Update(float deltaT)
        {
            base.Update(deltaT);

            timeUntilThink -= deltaT;
            // base.Update runs first, so reactive black hole orders take priority. Thinking waits
            // until the queue is empty. timeUntilThink starts at 0, so the first think happens on
            // the first update.
            if (timeUntilThink <= 0 && entitiesToBuild.Count == 0 && !parent.gameOver)
            {
                timeUntilThink = thinkIntervals[(int)difficulty];
                think();
            }
        }

        void think()
        {
            targets.Clear();
            // Assumes a single opponent: enemy ends up as the last other player in the list.
            foreach (Player p in parent.players)
            {
                if (p != this)
                {
                    enemy = p;
                }
            }
            for (int i = 0; i < Entity.ENTITY_BUILDABLE_MAX; i++)
            {
                foreach (Entity e in enemy.entities[i])
                {
                    if (!e.destroyed)
                    {
                        targets.Add((StrongEntity)e);
                    }
                }
                // The base is the first own structure found in index order and never moves once
                // set.
                if (!hasBase && entities[i].Count > 0)
                {
                    basePos = entities[i][0].vertex.Position;
                    hasBase = true;
                }
            }
            if (!hasBase)
            {
                return;
            }

            LSystemWorld world = parent.lsystem;
            List<Vector3> candidates = new List<Vector3>();
            // Each round adds up to three candidates: a point near the base snapped to the tree, a
            // random point on a random edge, and a point near a random target at an offset scale
            // of 100 to 300.
            for (int i = 0; i < numCandidates[(int)difficulty]; i++)
            {
                candidates.Add(world.kdTree.FindClosest(basePos + Utility.randomVector(r) * (float)r.NextDouble() * BASE_RADIUS));
                Vector3[] edge = world.edges[r.Next(world.edges.Count)];
                candidates.Add(Vector3.Lerp(edge[0], edge[1], (float)r.NextDouble()));
                if (targets.Count > 0)
                {
                    Vector3 around = targets[r.Next(targets.Count)].vertex.Position;
                    candidates.Add(world.kdTree.FindClosest(around + Utility.randomVector(r) * (Defender.range + 20 + (float)r.NextDouble() * 200)));
                }
            }

            // Only a candidate scoring above the starting Choice's score is taken.
            Choice best = new Choice();
            foreach (Vector3 pos in candidates)
            {
                if (!isSafe(pos))
                {
                    continue;
                }
                float exposure = exposed(pos);
                StrongEntity target = closestTarget(pos);
                for (int kind = 0; kind < Entity.ENTITY_BUILDABLE_MAX; kind++)
                {
                    Choice c = new Choice { pos = pos, toBuild = kind, numToBuild = 1 };
                    score(ref c, exposure, target);
                    // Scales the score by a factor in [1 - n, 1 + n). Very Easy spans 0.2 to 1.8;
                    // Very Hard is exact.
                    c.score *= 1 + noises[(int)difficulty] * (float)(r.NextDouble() * 2 - 1);
                    if (c.score > best.score)
                    {
                        best = c;
                    }
                }
            }

            for (int i = 0; i < best.numToBuild; i++)
            {
                entitiesToBuild.Enqueue(best.toBuild);
                positionsToBuild.Enqueue(best.pos);
            }
        }

        void score(ref Choice c, float exposure, StrongEntity target)
        {
            int nodes = entities[Entity.ENERGY_NODE].Count;
            switch (c.toBuild)
            {
                case Entity.ENERGY_NODE:
                    if (nodes < Math.Min(parent.maxIncome, maxNodes[(int)difficulty]))
                    {
                        // Example: 3 nodes, 100 from base, nearest own node 45 (capped to 30,
                        // giving 2), exposure 1: 16 - 3 - 2 + 2 - 4 = 9.
                        c.score = 16 - nodes - Vector3.Distance(c.pos, basePos) / 50 + Math.Min(nearestOwn(c.pos), 30) / 15 - 4 * exposure;
                    }
                    break;
                case Entity.TURRET:
                    if (target != null && entities[Entity.TURRET].Count < maxTurrets[(int)difficulty])
                    {
                        // need is negative once enough turrets already aim at this target, which
                        // selects the lower base score below.
                        int need = turretsPerTarget[(int)difficulty] - target.numTimesTargeted;
                        float value = target.whichEntity == Entity.BLACK_HOLE ? -3 : (target.whichEntity == Entity.DEFENDER ? 1 : 3);
                        if (target.numTimesProtected > 0)
                        {
                            value -= 3;
                        }
                        c.score = (need > 0 ? 4 + nodes * 0.8f : 2 + nodes * 0.3f) + value - Vector3.Distance(c.pos, target.vertex.Position) / 200;
                        // Builds at least one turret, at most the remaining need and at most what
                        // energy pays for.
                        c.numToBuild = Math.Max(1, Math.Min(need, (int)(energy / Entity.costs[Entity.TURRET])));
                    }
                    break;
                case Entity.BLACK_HOLE:
                    for (int i = 0; i < Entity.ENTITY_BUILDABLE_MAX; i++)
                    {
                        foreach (Entity e in entities[i])
                        {
                            // 400 is 20 squared. Each unprotected own structure within 20 units
                            // adds 6 per time it is targeted.
                            if (e.numTimesProtected == 0 && Vector3.DistanceSquared(e.vertex.Position, c.pos) < 400)
                            {
                                c.score += 6 * e.numTimesTargeted;
                            }
                        }
                    }
                    break;
                case Entity.DEFENDER:
                    // Integer division: 5 nodes allow 4 defenders.
                    if (entities[Entity.DEFENDER].Count < 2 + nodes / 2)
                    {
                        c.score = 3 * countNear(c.pos, Defender.range) - 3 * exposure;
                        // nearestOwn returns float.MaxValue when there are no defenders, so the
                        // first defender near the base always gets the bonus.
                        if (Vector3.Distance(c.pos, basePos) < BASE_RADIUS && nearestOwn(c.pos, Entity.DEFENDER) > Defender.range * 1.5f)
                        {
                            c.score += 3;
                        }
                    }
                    break;
                case Entity.MISSILE_TURRET:
                    // Requires capped income, half the cost in hand, and no turret that would
                    // switch to this spot.
                    if (target != null && nodes >= parent.maxIncome && energy >= Entity.costs[Entity.MISSILE_TURRET] / 2 && exposure == 0)
                    {
                        c.score = 3 * countNear(target.vertex.Position, (float)Math.Sqrt(Projectile.aoeDamageRadiusSquared)) + energy / 100;
                    }
                    break;
            }
        }

        bool isSafe(Vector3 pos)
        {
            foreach (Entity d in enemy.entities[Entity.DEFENDER])
            {
                if (Vector3.Distance(pos, d.vertex.Position) < Defender.range + SAFETY_MARGIN)
                {
                    return false;
                }
            }
            return true;
        }

        // Number of enemy turrets that would switch their fire to a structure built here.
        float exposed(Vector3 pos)
        {
            float count = 0;
            foreach (Entity e in enemy.entities[Entity.TURRET])
            {
                Turret t = (Turret)e;
                // A turret with no target counts, as does one whose current target is farther away
                // than pos.
                if (t.currentTarget == null || Vector3.DistanceSquared(pos, t.vertex.Position) < t.distanceSquared(t.currentTarget))
                {
                    count++;
                }
            }
            return count;
        }

        StrongEntity closestTarget(Vector3 pos)
        {
            StrongEntity closest = null;
            foreach (StrongEntity e in targets)
            {
                if (closest == null || Vector3.DistanceSquared(pos, e.vertex.Position) < Vector3.DistanceSquared(pos, closest.vertex.Position))
                {
                    closest = e;
                }
            }
            return closest;
        }

        // Enemy structures within the radius, energy nodes counting double.
        float countNear(Vector3 pos, float radius)
        {
            float count = 0;
            foreach (StrongEntity e in targets)
            {
                if (Vector3.DistanceSquared(pos, e.vertex.Position) < radius * radius)
                {
                    count += e.whichEntity == Entity.ENERGY_NODE ? 2 : 1;
                }
            }
            return count;
        }

        /// <summary>
        /// Returns float.MaxValue when there is no structure of that kind.
        /// </summary>
        float nearestOwn(Vector3 pos, int whichEntity = Entity.ENERGY_NODE)
        {
            float nearest = float.MaxValue;
            foreach (Entity e in entities[whichEntity])
            {
                nearest = Math.Min(nearest, Vector3.Distance(pos, e.vertex.Position));
            }
            return nearest;
        }
    }
}
