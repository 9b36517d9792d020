/*
 * Moves a homing projectile: each frame it steers its velocity toward target. Non-missiles are
 * also pulled by every BlackHole in attractors and are destroyed and deal damage when inside a
 * hole's radius. Reaching the target's radius destroys it and either damages the target or, for
 * missiles, triggers area damage around the impact. Single-player uses floats scaled by deltaT,
 * and multiplayer uses FInt/FVector3 fields stepped once per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Projectile : DynamicEntity
    {
        /// <summary>
        /// This is the steering rate passed with deltaT to interpolateV, in single-player only.
        /// </summary>
        public static float acc = 0.8f;
        public static float G = 70000.0f;
        public static int fG = 70000;
        public static float maxSpeed = 50.0f;
        public static int fMaxSpeed = 50;
        /// <summary>
        /// This is the fixed-point steering factor. interpolateVFixed takes no deltaT, so it
        /// applies once per Update call.
        /// </summary>
        private static FInt fixedacc = FInt.Create(0.973532602);
        /// <summary>
        /// The base value is about 0.923 per hit. Missiles multiply it by 100, giving about 92.3.
        /// </summary>
        public float damage = 120.0f / 130.0f;
        public FInt fDamage = FInt.Create(120) / FInt.Create(130);
        private bool firstFrame = true;
        public List<List<Entity>> attractors;
        public StrongEntity target;
        public bool isMissile;
        /// <summary>
        /// The area-damage radius is 35 units. The fixed-point copy is hard-coded as 1225, which is
        /// 35 * 35.
        /// </summary>
        public static float aoeDamageRadiusSquared = 35.0f * 35.0f;
        public static FInt fAoeDamageRadiusSquared = FInt.Create(1225);

        public Projectile(Vector3 position, Color color, StrongEntity target, List<List<Entity>> attractors, SoundCollection sounds, int note, bool isMissile, Player owner)
            : base(new VertexPoint(position, color, 1.0f), owner)
        {
            this.note = note;
            constantSound = sounds;

            this.target = target;
            this.attractors = attractors;

            // Only single-player starts at full speed toward the target. In multiplayer the
            // fixed-point velocity is left as the base constructor set it.
            if (!LSystemGame.instance.multiplayerMode)
            {
                speed = maxSpeed * direction(target);
            }
            this.isMissile = isMissile;
            emitsSound = true;
            if (isMissile)
            {
                damage *= 100.0f;
                fDamage *= 100;
                vertex.size = 6.0f;
            }
            whichEntity = PROJECTILE;
        }

        public override void Update(float deltaT)
        {
            // The first Update call only clears the flag: no steering, hits or movement happen
            // that frame.
            if (!firstFrame)
            {
                if (!LSystemGame.instance.multiplayerMode)
                {
                    Vector3 toTarget = direction(target);

                    // Blends velocity toward full speed at the target. acceleration is then zeroed
                    // so only this frame's black-hole pulls accumulate in it.
                    speed = Utility.interpolateV(speed, toTarget * maxSpeed, acc, deltaT);
                    acceleration = Vector3.Zero;
                }
                else
                {
                    FVector3 fToTarget = fDirection(target);
                    fToTarget.X *= fMaxSpeed;
                    fToTarget.Y *= fMaxSpeed;
                    fToTarget.Z *= fMaxSpeed;
                    fSpeed = Utility.interpolateVFixed(fSpeed, fToTarget, fixedacc);
                    fAcceleration = new FVector3();
                }

                // Missiles skip gravity and black-hole collisions entirely.
                if (!isMissile)
                    foreach (List<Entity> attractorList in attractors)
                        foreach (BlackHole hole in attractorList)
                        {
                            if (!LSystemGame.instance.multiplayerMode)
                            {
                                float distsq = distanceSquared(hole);
                                // The pull falls off with squared distance and scales with the
                                // hole's health fraction. At distance 100 with full health the
                                // magnitude is 70000 / 10000 = 7.
                                acceleration += (1.0f / distsq) * direction(hole) * G * (hole.health / hole.maxHealth);
                                // The loop keeps going after a hit, so several holes can each take
                                // damage in the same frame.
                                if (distsq <= hole.radiusSquared)
                                {
                                    destroyed = true;
                                    hole.health -= damage;
                                    hole.hasBeenHit = true;
                                }
                                continue;
                            }
                            FInt distsq2 = fDistanceSquared(hole);
                            FVector3 toHole = fDirection(hole);
                            fAcceleration.X += (1 / distsq2) * toHole.X * fG * (hole.fHealth / hole.fMaxHealth);
                            fAcceleration.Y += (1 / distsq2) * toHole.Y * fG * (hole.fHealth / hole.fMaxHealth);
                            fAcceleration.Z += (1 / distsq2) * toHole.Z * fG * (hole.fHealth / hole.fMaxHealth);
                            if (distsq2 <= hole.fRadiusSquared)
                            {
                                destroyed = true;
                                hole.fHealth -= fDamage;
                                hole.hasBeenHit = true;
                            }
                        }

                // This check runs even if a hole already destroyed the projectile this frame, so
                // both can be damaged.
                if (!LSystemGame.instance.multiplayerMode)
                {
                    if (distanceSquared(target) <= target.radiusSquared)
                    {
                        destroyed = true;
                        if (!isMissile)
                        {
                            target.health -= damage;
                        }
                        else
                            doAoeDamage();
                    }
                }
                else if (fDistanceSquared(target) <= target.fRadiusSquared)
                {
                    destroyed = true;
                    if (!isMissile)
                    {
                        target.fHealth -= fDamage;
                    }
                    else
                        doAoeDamage();
                }

                // Once the target is gone, a non-missile fades at 255 / 1.5 alpha per second. From
                // full opacity it reaches zero and is destroyed after 1.5 seconds.
                if (target.destroyed && !isMissile)
                {
                    vertex.Color.A = (byte)Math.Max((vertex.Color.A - (deltaT) * 255.0f / 1.5f), 0);
                    if (vertex.Color.A == 0)
                        destroyed = true;
                }

                // Movement still runs on the frame the projectile is marked destroyed.
                base.Update(deltaT);
            }
            else
            {
                firstFrame = false;
            }
        }

        private void doAoeDamage()
        {
            // The explosion sound depends only on whether the owner is the local user's player.
            if (owner == LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex])
                SoundManager.Instance.PlaySound("friendlyexplosion", vertex.Position);
            else
                SoundManager.Instance.PlaySound("enemyexplosion", vertex.Position);

            // The 200 passed here belongs only to the visual effect. Damage uses the much smaller
            // 35-unit radius below.
            LSystemGame.instance.effects.Add(new Explosion(vertex.Position, 200.0f, 1.5f));

            // Victims come from the owner's defenderTargets, not from target. The target is hurt
            // only if it appears there within range, and every entry must be a StrongEntity.
            foreach(List<Entity> entityTypeList in owner.defenderTargets)
            {
                foreach (Entity e in entityTypeList)
                {
                    if (LSystemGame.instance.multiplayerMode)
                    {
                        // The radius test is inclusive, so an entity at exactly 35 units is
                        // damaged.
                        if (fDistanceSquared(e) <= fAoeDamageRadiusSquared)
                        {
                            ((StrongEntity)e).fHealth -= fDamage;
                        }
                    }
                    else if (distanceSquared(e) <= aoeDamageRadiusSquared)
                    {
                        ((StrongEntity)e).health -= damage;
                    }
                }
            }

        }
    }
}
