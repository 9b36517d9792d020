/*
 * Value type naming a player index, an entity kind number, a world position and whether the entity
 * starts at full health.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace LSystemSpace
{
    public struct SpawnPosition
    {
        public int playerIndex;
        public int whichEntity;
        public Vector3 position;
        public bool fullHealth;

        public SpawnPosition(int playerIndex, int whichEntity, Vector3 position, bool fullHealth)
        {
            this.playerIndex = playerIndex;
            this.whichEntity = whichEntity;
            this.position = position;
            this.fullHealth = fullHealth;
        }
    }
}
