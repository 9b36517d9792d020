/*
 * Defender attack cycle: each Update advances a fire timer, and the shot is split into two phases
 * one rateOfFire interval apart. The first phase spawns a shockwave and plays a sound. The second
 * phase damages whatever is in targets, then clears it. targets is filled only by updateTargets,
 * which scans potentialTargets for entities inside range. The constructor calls it once, and later
 * refreshes must come from outside this class. Single-player uses float timers and distances,
 * while multiplayer uses the FInt fields and the fixed simulation timestep.
 */
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Defender : StrongEntity
    {
        /// <summary>
        /// rangeSquared is computed once at static initialisation, so assigning range later leaves
        /// it stale. fRangeSquared is hard-coded separately as 6400, which is 80 * 80.
        /// </summary>
        public static float range = 80.0f, rangeSquared = range * range;
        public static FInt fRangeSquared = FInt.Create(6400);
        public static float rateOfFire = 0.5f;
        public static FInt fRateOfFire = FInt.Create(0.5);
        public static float damage = 100.0f;
        public static FInt fDamage = FInt.Create(100);

        /// <summary>
        /// Each inner list is scanned by updateTargets, and every entity in it must be a
        /// StrongEntity or the cast there throws.
        /// </summary>
        public List<List<Entity>> potentialTargets;
        /// <summary>
        /// Only one timer advances, depending on the mode: the float one in single-player and
        /// fTSinceFire in multiplayer.
        /// </summary>
        private float tSinceFire = 0.0f;
        private FInt fTSinceFire = FInt.Create(0);

        private List<StrongEntity> targets;

        /// <summary>
        /// True between the shockwave phase and the damage phase, meaning damage is still owed on
        /// the next elapsed interval.
        /// </summary>
        private bool justFired = false;
        private bool hasFired = false;

        public Defender(Vector3 position, Color color, Player owner, List<List<Entity>> PotentialTargets, bool fullHealth)
            : base(new VertexPoint(position, color, 4.0f), 1.8f, 1.0f, 15f, 1.0f, owner, fullHealth)
        {
            potentialTargets = PotentialTargets;
            targets = new List<StrongEntity>();
            updateTargets();
            whichEntity = DEFENDER;

            emitsSound = true;
            constantSound = SoundManager.Instance.energyNodeSounds;
            hasFired = true;
        }

        public override void Update(float deltaT)
        {
            if (!LSystemGame.instance.multiplayerMode)
            {
                tSinceFire += deltaT;
            }
            else
            {
                // Multiplayer ignores deltaT and adds the fixed timestep, so fixed-point timing
                // does not depend on frame length.
                fTSinceFire += LSystemGame.F_INT_SIMULATION_TIMESTEP;
            }

            // With rateOfFire 0.5 and targets present, the shockwave fires at t >= 0.5 and damage
            // lands at t >= 1.0. A full volley therefore takes one second, and nothing happens
            // until the defender is built.
            if ((targets.Count > 0 || !hasFired || justFired) && ((!LSystemGame.instance.multiplayerMode && tSinceFire >= rateOfFire) || (LSystemGame.instance.multiplayerMode && fTSinceFire >= fRateOfFire)) && isBuilt)
            {
                tSinceFire = 0.0f;
                fTSinceFire = FInt.Create(0);
                // The damage phase hits the targets list as it stands now, which may have been
                // refreshed by updateTargets since the shockwave.
                if (justFired)
                {
                    foreach (StrongEntity target in targets)
                    {
                        if (LSystemGame.instance.multiplayerMode)
                        {
                            target.fHealth -= fDamage;
                            continue;
                        }
                        target.health -= damage;
                    }
                    // After clearing, the condition on the next tick holds only once updateTargets
                    // repopulates targets, because hasFired is already true.
                    targets.Clear();
                    justFired = false;
                }
                else
                {
                    justFired = true;
                    hasFired = true;

                    // The shockwave is drawn with radius range * 4, which is 320, far wider than
                    // the 80-unit damage range.
                    LSystemGame.instance.effects.Add(new Shockwave(vertex.Position, range * 4.0f, vertex.Color, 1.0f));
                    SoundManager.Instance.PlaySound("defenderfire", vertex.Position);
                }
            }

            base.Update(deltaT);
        }

        public void updateTargets()
        {
            // The list is rebuilt from scratch on every call, so entities that have left range
            // drop out.
            targets.Clear();
            foreach (List<Entity> entityTypeList in potentialTargets)
                foreach (Entity e in entityTypeList)
                {
                    if (!LSystemGame.instance.multiplayerMode)
                    {
                        float d = distanceSquared(e);
                        // The comparison is strict, so an entity at exactly 80 units is not
                        // targeted.
                        if (d < rangeSquared)
                        {
                            targets.Add((StrongEntity)e);
                        }
                        continue;
                    }
                    FInt fd = fDistanceSquared(e);
                    if (fd < fRangeSquared)
                    {
                        targets.Add((StrongEntity)e);
                    }   
                }
        }

    }
}
