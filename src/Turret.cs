/*
 * Implements a turret that fires projectiles at the nearest target, or a one-shot missile turret
 * with a vortex effect. findNewTarget scans the shared target lists and keeps each target's
 * numTimesTargeted count. Update accumulates time, retargets when the target is destroyed, and
 * adds projectiles to the shared projectileList when the interval passes. Single-player uses float
 * time and distance, while multiplayer uses FInt fixed point.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Turret : StrongEntity
    {
        /// <summary>
        /// Seconds between shots (12/13). fFiringRate holds the same interval in fixed point, and a
        /// missile turret raises both fivefold to 60/13, about 4.62.
        /// </summary>
        public float firingRate = 0.9230769f; // 12/13
        public FInt fFiringRate = FInt.Create(120) / FInt.Create(130);

        public List<List<Entity>> potentialTargets;
        public List<Entity> projectileList;
        public List<List<Entity>> attractors;
        public StrongEntity currentTarget;
        /// <summary>
        /// Time accumulated toward the next shot in single-player; FTSinceFire plays this role in
        /// multiplayer.
        /// </summary>
        float tSinceFire;
        public FInt FTSinceFire;
        bool isMissileTurret;
        public float closestTargetDist;
        public Vortex vortex;
        SoundCollection projectileSound;

        static Random rand = new Random();

        public Turret(Vector3 position, Color color, List<List<Entity>> potentialTargets, List<Entity> projectileList, List<List<Entity>> attractors, Player owner, bool isMissileTurret, bool fullHealth)
            : base(new VertexPoint(position, color, 1.5f), 1.4f, 1, 20, 1, owner, fullHealth)
        {
            whichEntity = TURRET;
            this.potentialTargets = potentialTargets;
            this.projectileList = projectileList;
            this.attractors = attractors;
            // Chooses a target at once so the first Update can fire.
            findNewTarget(true);
            note = rand.Next(6);
            this.isMissileTurret = isMissileTurret;
            if (isMissileTurret)
            {
                constantSound = SoundManager.Instance.missileLauncherSounds;
                firingRate = 4.6153846f; // 60/13
                fFiringRate = FInt.Create(120) / FInt.Create(130) * 5; // 60/13
                whichEntity = MISSILE_TURRET;
                vertex.size = 4;
                // Adds the vortex to the game's effects list and keeps a reference so it can be
                // told to fade once the turret is spent.
                vortex = new Vortex(vertex.Position, 10, 0.9230769f, owner.color);
                LSystemGame.instance.effects.Add(vortex);
                projectileSound = SoundManager.Instance.missileSounds;
                emitsSound = true;
            }
            else
            {
                // Regular turrets pick their projectile sound by whether the owner is the local
                // user's player.
                if (owner == LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex])
                    projectileSound = SoundManager.Instance.friendlyProjectileSounds;
                else
                    projectileSound = SoundManager.Instance.enemyProjectileSounds;
            }

        }

        public override void Update(float deltaT)
        {
            if (!LSystemGame.instance.gameOver)
            {
                // Multiplayer advances by a constant fixed-point step instead of deltaT, so fire
                // timing does not depend on frame time.
                if (!LSystemGame.instance.multiplayerMode)
                    tSinceFire += deltaT;
                else
                    FTSinceFire += LSystemGame.F_INT_SIMULATION_TIMESTEP;
                if (currentTarget != null)
                {
                    // If target is dead, find new one
                    if (currentTarget.destroyed)
                    {
                        // If no candidate is found, currentTarget stays the destroyed entity and
                        // the !destroyed check below blocks firing.
                        findNewTarget(true);
                    }
                    // If ready to fire, fire.
                    if ((((!LSystemGame.instance.multiplayerMode) && (tSinceFire > firingRate)) || (LSystemGame.instance.multiplayerMode && FTSinceFire > fFiringRate)) && (!isMissileTurret || isBuilt) && !currentTarget.destroyed)
                    {
                        // Reached only when the timer has passed the interval, the target is alive
                        // and, for a missile turret, isBuilt is set. Subtracting the interval
                        // keeps leftover time, so 1.0 accumulated against 0.923 leaves about
                        // 0.077.
                        if (!LSystemGame.instance.multiplayerMode)
                            tSinceFire -= firingRate;
                        else
                            FTSinceFire -= fFiringRate;
                        Projectile p;
                        if (isMissileTurret)
                            p = new Projectile(this.vertex.Position, Color.White, currentTarget, attractors, projectileSound, note, isMissileTurret, owner);
                        else
                            p = new Projectile(this.vertex.Position, new Color(vertex.Color.R, vertex.Color.G, vertex.Color.B, (byte)255), currentTarget, attractors, projectileSound, note, isMissileTurret, owner);
                        if (LSystemGame.instance.multiplayerMode)
                        {
                            // Multiplayer projectiles start at the turret's fixed-point position.
                            // Their velocity is the fixed-point direction to the target with each
                            // axis multiplied by maxSpeed truncated to an integer.
                            p.fPos = this.fPos;
                            p.fSpeed = p.fDirection(p.target);
                            p.fSpeed.X *= (int)Projectile.maxSpeed;
                            p.fSpeed.Y *= (int)Projectile.maxSpeed;
                            p.fSpeed.Z *= (int)Projectile.maxSpeed;
                        }
                        projectileList.Add(p);
                        // Destroy missile turret after use
                        if (isMissileTurret)
                        {
                            // A missile turret fires once: it is destroyed and silenced right
                            // after launch, and its vortex is told to fade below.
                            destroyed = true;
                            silent = true;
                        }
                    }
                }

            }

            base.Update(deltaT);
            if(isMissileTurret && destroyed)
            {
                vortex.die();
            }

        }

        /// <summary>
        /// With findClosest false the target is left unchanged. Candidates are compared by squared
        /// distance with a strict less-than, so the first of equally close entities wins, and the
        /// current target stays if none exist.
        /// </summary>
        public void findNewTarget(bool findClosest)
        {
            if (findClosest)
            {
                float closestDist = 1e14f;
                FInt fClosestDist = FInt.Create(long.MaxValue, false);
                Entity closestEntity = null;
                foreach (List<Entity> potentialTargetlist in potentialTargets)
                {
                    foreach (Entity entity in potentialTargetlist)
                    {
                        if (!LSystemGame.instance.multiplayerMode)
                        {
                            float dist = distanceSquared(entity);
                            if ((dist) < closestDist)
                            {
                                closestDist = dist;
                                closestEntity = entity;
                            }
                        }
                        else
                        {
                            FInt fDist = fDistanceSquared(entity);
                            if((fDist) < fClosestDist)
                            {
                                fClosestDist = fDist;
                                closestEntity = entity;
                            }
                        }
                    }
                }
                if (closestEntity != null)
                {
                    closestTargetDist = closestDist;
                    // A regular turret moves its claim: the old target's numTimesTargeted drops by
                    // one and the new one's rises by one.
                    if (currentTarget != null && !isMissileTurret)// switching targets
                    {
                        currentTarget.numTimesTargeted--;
                    }
                    currentTarget = (StrongEntity)closestEntity;
                    if (!isMissileTurret)
                        currentTarget.numTimesTargeted++;
                }
            }
        }

    }
}
