/*
 * Holds one side's energy and its entities, kept in one list per entity kind indexed by the Entity
 * constants, and drives them each frame. Update adds income capped by parent.maxIncome, updates
 * the buildable kinds and then the projectiles, releases the targets of destroyed turrets, and
 * only after that prunes destroyed entities from every list. buildEntity spends energy, creates
 * the entity through createEntity and makes other players' turrets look for new targets.
 * createEntity links each new entity to shared lists: defenderTargets, this player's projectile
 * list and every player's black-hole list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Player
    {
        public LSystemGame parent;
        public string name;
        public string possessiveName;
        public Color color;
        public float energy;

        /// <summary>
        /// One list per kind, indexes 0 to Entity.ENTITY_MAX - 1. The constructor creates all of
        /// them, so entities[k] is never null for those indexes.
        /// </summary>
        public List<List<Entity>> entities;
        /// <summary>
        /// Starts empty, and the same list object is handed to every Defender and Turret this
        /// player creates, so all of them share it.
        /// </summary>
        public List<List<Entity>> defenderTargets;

        public Player(float startingEnergy, LSystemGame parent, string name, string possessiveName, Color color)
        {
            this.energy = startingEnergy;
            this.parent = parent;
            this.name = name;
            this.possessiveName = possessiveName;
            this.color = color;

            entities = new List<List<Entity>>();
            for (int i = 0; i < Entity.ENTITY_MAX; i++)
            {
                entities.Add(new List<Entity>());
            }
            defenderTargets = new List<List<Entity>>();
        }

        public virtual void Update(float deltaT)
        {
            // Income per second is the number of energy nodes, capped at parent.maxIncome. For
            // example, 7 nodes with a cap of 5 and a deltaT of 0.1 add min(5, 7) * 0.1 = 0.5
            // energy.
            energy += Math.Min(parent.maxIncome, entities[Entity.ENERGY_NODE].Count) * deltaT;

            // Each entity at an index below ENTITY_BUILDABLE_MAX is cast to StrongEntity, so
            // anything stored there must derive from it or the cast throws. Defenders refresh
            // their targets before their own update.
            for (int i = 0; i < Entity.ENTITY_BUILDABLE_MAX; i++)
            {
                foreach (Entity e in entities[i])
                {
                    if (i == Entity.DEFENDER)
                    {
                        ((Defender)e).updateTargets();
                    }
                    ((StrongEntity)e).checkIfSafe();
                    e.Update(deltaT);
                }
            }

            foreach (Entity e in entities[Entity.PROJECTILE])
            {
                e.Update(deltaT);
            }

            // Runs after every update and before pruning, so a turret destroyed this frame is
            // still in its list and lowers its target's count exactly once before RemoveAll drops
            // it.
            foreach (Entity e in entities[Entity.TURRET].Concat(entities[Entity.MISSILE_TURRET]))
            {
                Turret t = (Turret)e;
                if (t.destroyed && t.currentTarget != null)
                {
                    t.currentTarget.numTimesTargeted--;
                }
            }

            foreach (List<Entity> list in entities)
            {
                // Destroyed entities stay in their lists for the whole of Update, which the turret
                // step above relies on, and none of the foreach loops sees a list change while it
                // runs.
                list.RemoveAll(e => e.destroyed);
            }
        }

        public bool canBuildEntity(int whichEntity)
        {
            // The comparison includes equality, so energy 10 against a cost of 10 passes and
            // building leaves 0.
            return energy >= Entity.costs[whichEntity];
        }

        public virtual bool buildEntity(int whichEntity, Vector3 position)
        {
            if (canBuildEntity(whichEntity))
            {
                energy -= Entity.costs[whichEntity];
                createEntity(whichEntity, position, false);

                // Only plain TURRET lists are walked; missile turrets of other players are not
                // asked to retarget here.
                foreach (Player p in parent.players)
                {
                    if (p != this)
                    {
                        foreach (Entity e in p.entities[Entity.TURRET])
                        {
                            ((Turret)e).findNewTarget(true);
                        }
                    }
                }

                // The build sound plays only for the user's own player and only outside
                // multiplayer mode, while the not-enough-energy feedback below is given for the
                // user's player in either mode.
                if (this == parent.players[parent.userPlayerIndex] && !parent.multiplayerMode)
                {
                    SoundManager.Instance.PlaySound("build", position);
                }
                return true;
            }
            if (this == parent.players[parent.userPlayerIndex])
            {
                Log.WriteLine("Not enough energy");
                SoundManager.Instance.PlayUISound("notenoughenergy");
            }
            return false;
        }

        public Entity createEntity(int whichEntity, Vector3 position, bool fullHealth)
        {
            Entity e;
            switch (whichEntity)
            {
                case Entity.ENERGY_NODE:
                    e = new EnergyNode(position, color, this, fullHealth);
                    break;
                case Entity.BLACK_HOLE:
                    e = new BlackHole(position, color, this, fullHealth);
                    break;
                case Entity.DEFENDER:
                    e = new Defender(position, color, this, defenderTargets, fullHealth);
                    break;
                // Every kind not matched above becomes a Turret, and the missile flag is set only
                // for MISSILE_TURRET. attractors holds each player's BLACK_HOLE list object
                // itself, so black holes built later are seen as well.
                default:
                    List<List<Entity>> attractors = new List<List<Entity>>();
                    foreach (Player p in parent.players)
                    {
                        attractors.Add(p.entities[Entity.BLACK_HOLE]);
                    }
                    e = new Turret(position, color, defenderTargets, entities[Entity.PROJECTILE], attractors, this, whichEntity == Entity.MISSILE_TURRET, fullHealth);
                    break;
            }
            // Filed under whichEntity as given, so an index outside 0 to ENTITY_MAX - 1 throws
            // here after the object has been built.
            entities[whichEntity].Add(e);
            return e;
        }

        public void SetColor(Color c)
        {
            color = c;
            for (int i = 0; i < Entity.ENTITY_BUILDABLE_MAX; i++)
            {
                foreach (Entity e in entities[i])
                {
                    // Keeps each vertex's own alpha and replaces only red, green and blue. Kinds
                    // at or above ENTITY_BUILDABLE_MAX keep their old colour, but entities created
                    // later take the new color field.
                    e.vertex.Color = new Color(c.R, c.G, c.B, e.vertex.Color.A);
                }
            }
        }
    }
}
