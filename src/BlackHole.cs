using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    /// <summary>
    /// Drawn with point size 6, three times the avatar's 2, and plays its constant black-hole
    /// sound.
    /// </summary>
    public class BlackHole : StrongEntity
    {
        public bool hasBeenHit;

        // Recharges 3/s: it takes 4 or more turrets (1/s each) shooting into it to drain it.
        public BlackHole(Vector3 position, Color color, Player owner, bool fullHealth)
            : base(new VertexPoint(position, color, 6f), 5f, 4f, 30f, 3f, owner, fullHealth)
        {
            this.constantSound = SoundManager.Instance.blackHoleSounds;
            this.whichEntity = BLACK_HOLE;
            this.emitsSound = true;
        }
    }
}
