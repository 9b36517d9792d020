/*
 * Defines an energy node: a strong entity drawn as a size-4 point that loops the energy-node sound
 * and adds nothing to the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class EnergyNode : StrongEntity
    {
        public EnergyNode(Vector3 position, Color color, Player owner, bool fullHealth)
            : base(new VertexPoint(position, color, 4f), 1.4f, 1f, 5f, 1f, owner, fullHealth)
        {
            this.constantSound = SoundManager.Instance.energyNodeSounds;
            // InfoBar counts entities with this tag to show the player's income.
            this.whichEntity = ENERGY_NODE;
            this.emitsSound = true;
        }

        public override void Update(float deltaT)
        {

            base.Update(deltaT);

        }
    }
}
