/*
 * Defines the base of every game object placed on a level vertex, plus static tables describing
 * the buildable kinds. Each entity holds its vertex, owner and a unique ID from a static counter.
 * Distance and direction helpers come in two forms: float ones using vertex.Position and
 * fixed-point FInt ones using fPos, which must be set before they are called. Update and Draw are
 * empty hooks for subclasses.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class Entity
    {
        /// <summary>
        /// Kind indices; the first five, below ENTITY_BUILDABLE_MAX, are the buildable kinds and
        /// index iconNames, costs, Names and Articles, so those arrays must keep this order.
        /// </summary>
        public const int ENERGY_NODE = 0,
            TURRET = 1,
            BLACK_HOLE = 2,
            DEFENDER = 3,
            MISSILE_TURRET = 4,

            AVATAR = 5,
            PROJECTILE = 6,
            MISSILE = 7,

            ENTITY_MAX = 8,
            ENTITY_BUILDABLE_MAX = 5;

        /// <summary>
        /// Next ID to hand out; each constructor takes the current value and increments it, and
        /// nothing here resets it.
        /// </summary>
        public static int IDs = 0;
        public static String[] iconNames = new String[]{ "energynodeicon", 
                                                         "turreticon", 
                                                         "blackholeicon",
                                                         "defendericon",
                                                         "missilelaunchericon" };

        /// <summary>
        /// Build cost per buildable kind, e.g. costs[MISSILE_TURRET] is 400.
        /// </summary>
        public static int[] costs = new int[] {
            50, 100, 150, 50, 400
        };

        public const float BUILD_TEST_OFFSET = 1.5f;

        public static String[] Names = new String[]{"Energy Node", 
                                                    "Turret", 
                                                    "Black Hole",
                                                    "Defender",
                                                    "Missile Launcher"};

        /// <summary>
        /// Indefinite article matching each entry of Names.
        /// </summary>
        public static String[] Articles = new String[]{"an", 
                                                    "a", 
                                                    "a",
                                                    "a",
                                                    "a"};

        public int ID;
        public int whichEntity /*constant from above*/;

        public bool emitsSound;

        public SoundCollection constantSound;
        public int note;

        public bool destroyed;

        // common fields for an entity
        public VertexPoint vertex;

        public Player owner;

        public int numTimesTargeted, numTimesProtected;

        public FVector3 fPos;

        public Entity(VertexPoint vertex, Player owner)
        {
            this.vertex = vertex;
            this.owner = owner;

            this.ID = IDs++;
        }

        public Vector3 findClosestPoint()
        {
            // Snaps to the nearest point held by the current level's k-d tree.
            return LSystemGame.instance.lsystem.kdTree.FindClosest(vertex.Position);
        }

        public float distanceSquared(Entity entity)
        {
            return Vector3.DistanceSquared(vertex.Position, entity.vertex.Position);
        }

        /// <summary>
        /// Squared fixed-point distance between the two fPos values; no square root is taken, so
        /// compare it with a squared radius.
        /// </summary>
        public FInt fDistanceSquared(Entity entity)
        {
            FInt dx = entity.fPos.X - fPos.X;
            FInt dy = entity.fPos.Y - fPos.Y;
            FInt dz = entity.fPos.Z - fPos.Z;

            return dx * dx + dy * dy + dz * dz;
        }

        public Vector3 direction(Entity entity)
        {
            return Vector3.Normalize(entity.vertex.Position - vertex.Position);
        }

        /// <summary>
        /// Unit vector toward the other entity; the two fPos values must differ, since their
        /// distance is the divisor.
        /// </summary>
        public FVector3 fDirection(Entity entity)
        {
            FVector3 toRet = new FVector3();

            toRet.X = entity.fPos.X - fPos.X;
            toRet.Y = entity.fPos.Y - fPos.Y;
            toRet.Z = entity.fPos.Z - fPos.Z;

            FInt mag = toRet.X * toRet.X + toRet.Y * toRet.Y + toRet.Z * toRet.Z;

            mag = FInt.Sqrt(mag);

            toRet.X = toRet.X / mag;
            toRet.Y = toRet.Y / mag;
            toRet.Z = toRet.Z / mag;

            return toRet;
        }

        public virtual void Update(float deltaT)
        {
        }

        public virtual void Draw(float deltaT)
        {
        }

        /// <summary>
        /// Passes this entity to its constant sound collection, but only while the game is not
        /// over; constantSound must be set.
        /// </summary>
        public void checkIfShouldEmitSound()
        {
            if (!LSystemGame.instance.gameOver)
            {
                constantSound.CheckEntity(this);
            }
        }
    }
}
