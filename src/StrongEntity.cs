/*
 * Extends Entity with health, recharge rate, radius and build radius, each kept as a float for
 * single player and as FInt for multiplayer. The constructor snaps a new entity onto the closest
 * point of the level's k-d tree and, if it overlaps another entity's build radius, searches
 * outward along the six axes for a free spot. Update takes the float path in single player and the
 * fixed-point path in multiplayer: health recharges toward its maximum, vertex alpha shows the
 * health fraction, and at zero health the entity is marked destroyed once, with a sound and an
 * explosion. isNearAnother and checkIfSafe scan all players' entities.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class StrongEntity : Entity
    {
        public float health;
        public FInt fHealth;

        public float maxHealth;
        public FInt fMaxHealth;

        public float rechargeRate;
        public FInt fRechargeRate;

        public float radius;
        public FInt fRadius;

        /// <summary>
        /// Stored squared so distance checks can skip a square root.
        /// </summary>
        public float radiusSquared;
        public FInt fRadiusSquared;

        public float buildRadius = 1f;

        /// <summary>
        /// Set by Update once health already equals the maximum; never cleared here.
        /// </summary>
        public bool isBuilt;

        public bool silent = false;

        public StrongEntity(VertexPoint position, float radius, float buildRadius, float maxHealth, float rechargeRate, Player owner, bool fullHealth)
            : base(position, owner)
        {
            this.maxHealth = maxHealth;

            fMaxHealth = FInt.Create(maxHealth);
            fRechargeRate = FInt.Create(rechargeRate);

            // A not-yet-full entity starts at its recharge rate plus 0.5, e.g. rate 10 gives 10.5,
            // and builds up from there.
            if (fullHealth)
            {
                health = maxHealth;
                fHealth = fMaxHealth;
            }
            else
            {
                health = rechargeRate + .5f;
                fHealth = fRechargeRate + FInt.Create(.5);
            }

            this.buildRadius = buildRadius;
            this.rechargeRate = rechargeRate;

            this.radius = radius;
            fRadius = FInt.Create(radius);
            radiusSquared = (radius * radius);
            // Created from the plain radius and squared in fixed point on the next line.
            fRadiusSquared = FInt.Create(radius);

            fRadiusSquared *= fRadiusSquared;

            // The placement search runs in single player and for full-health entities; a
            // multiplayer entity created without full health keeps its given position.
            if (!LSystemGame.instance.multiplayerMode || fullHealth)
            {
                Vector3 movingPos = findClosestPoint();
                vertex.Position = movingPos;

                if (isNearAnother())
                {
                    float offset = BUILD_TEST_OFFSET;
                    bool success = false;

                    Vector3[] dirs = {
                        Vector3.Up,
                        Vector3.Down,
                        Vector3.Forward,
                        Vector3.Backward,
                        Vector3.Left,
                        Vector3.Right
                    };

                    // Each round tries the six axis directions at the current offset, snapping
                    // every candidate back onto the nearest tree point; the offset grows by 1.5
                    // per round, so round 0 tests 1.5 away and round 199 tests 300 away. If no
                    // spot is free, a log line is written and the last candidate stays.
                    for (int i = 0; i < 200 && !success; i++)
                    {
                        foreach (Vector3 dir in dirs)
                        {
                            vertex.Position = movingPos + dir * offset;
                            vertex.Position = findClosestPoint();

                            if (!isNearAnother())
                            {
                                success = true;
                                break;
                            }
                        }

                        offset += BUILD_TEST_OFFSET;

                        if (i == 199)
                        {
                            Log.WriteLine("OH SHIT....");
                        }
                    }
                }
            }
            else
            {
                vertex.Position = position.Position;
            }

            // The fixed-point position is set only in multiplayer, where the FInt helpers rely on
            // it.
            if (LSystemGame.instance.multiplayerMode)
            {
                fPos = new FVector3(vertex.Position);
            }
        }

        public override void Update(float deltaT)
        {
            if (!LSystemGame.instance.multiplayerMode)
            {
                if (health < maxHealth)
                {
                    // Float recharge scales with deltaT and is clamped at maxHealth; isBuilt is
                    // set on a later call, once health already equals the maximum.
                    health = Math.Min(maxHealth, health + rechargeRate * deltaT);
                }
                else
                {
                    isBuilt = true;
                }

                // Alpha maps health from 0..maxHealth onto 55..255, e.g. half health gives 100 +
                // 55 = 155.
                vertex.Color = new Microsoft.Xna.Framework.Graphics.Color(vertex.Color.R, vertex.Color.G, vertex.Color.B, (byte)Math.Round(health * 200 / maxHealth + 55));

                // The destroyed flag makes the sound and explosion happen only once; which sound
                // plays depends on whether the owner is the local user's player.
                if (health <= 0 && !destroyed)
                {
                    destroyed = true;

                    if (owner == LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex])
                    {
                        SoundManager.Instance.PlaySound("enemyexplosion", vertex.Position);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySound("friendlyexplosion", vertex.Position);
                    }

                    LSystemGame.instance.effects.Add(new Explosion(vertex.Position, 100f, 1.5f));
                }
            }
            else
            {
                // Multiplayer adds one fixed simulation step of recharge per call instead of using
                // deltaT, so fHealth depends only on how many updates ran, then clamps to the
                // maximum.
                if (fHealth < fMaxHealth)
                {
                    fHealth += fRechargeRate * LSystemGame.F_INT_SIMULATION_TIMESTEP;

                    if (fHealth > fMaxHealth)
                    {
                        fHealth = fMaxHealth;
                    }
                }
                else
                {
                    isBuilt = true;
                }

                vertex.Color = new Microsoft.Xna.Framework.Graphics.Color(vertex.Color.R, vertex.Color.G, vertex.Color.B, (byte)Math.Round((fHealth.ToDouble() * 200 / maxHealth + 55)));

                if (fHealth <= 0 && !destroyed)
                {
                    destroyed = true;

                    if (owner == LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex])
                    {
                        SoundManager.Instance.PlaySound("enemyexplosion", vertex.Position);
                    }
                    else
                    {
                        SoundManager.Instance.PlaySound("friendlyexplosion", vertex.Position);
                    }

                    LSystemGame.instance.effects.Add(new Explosion(vertex.Position, 100f, 1.5f));
                }
            }
        }

        /// <summary>
        /// True if any buildable entity of any player, or in multiplayer any placeholder, is closer
        /// than the sum of the two build radii, e.g. radii 1 and 2 mean closer than 3, squared 9.
        /// Every such entity is cast to StrongEntity, so they must all be StrongEntity.
        /// </summary>
        public bool isNearAnother()
        {
            foreach (Player p in LSystemGame.instance.players)
            {
                for (int i = 0; i < ENTITY_BUILDABLE_MAX; i++)
                {
                    foreach (Entity e in p.entities[i])
                    {
                        if (distanceSquared(e) < (buildRadius + ((StrongEntity)e).buildRadius) * (buildRadius + ((StrongEntity)e).buildRadius))
                        {
                            return true;
                        }
                    }
                }
            }

            if (LSystemGame.instance.multiplayerMode)
            {
                foreach (Entity e in LSystemGame.instance.placeholders)
                {
                    if (distanceSquared(e) < (buildRadius + ((StrongEntity)e).buildRadius) * (buildRadius + ((StrongEntity)e).buildRadius))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Counts black holes of every player, not only the owner's, within 25 units (625 is 25
        /// squared), starting again from zero on each call.
        /// </summary>
        public void checkIfSafe()
        {
            numTimesProtected = 0;

            foreach (Player player in LSystemGame.instance.players)
            {
                foreach (Entity blackHole in player.entities[BLACK_HOLE])
                {
                    if (distanceSquared(blackHole) < 625f)
                    {
                        numTimesProtected++;
                    }
                }
            }
        }
    }
}
