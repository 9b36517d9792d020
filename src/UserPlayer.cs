/*
 * Player subclass that adds no behaviour of its own. The constructor and Update simply pass
 * everything through to Player.
 */
using Microsoft.Xna.Framework;

using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    class UserPlayer : Player
    {
        public UserPlayer(float startingEnergy, LSystemGame parent, string name, string possessiveName, Color color)
            : base(startingEnergy, parent, name, possessiveName, color)
        {
        }

        public override void Update(float deltaT)
        {
            base.Update(deltaT);
        }

    }

}
