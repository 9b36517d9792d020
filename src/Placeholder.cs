/*
 * A temporary entity that flags itself destroyed once the network turn reaches two past the turn
 * it was created on. Its Update does nothing else and does not call the base update.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    public class Placeholder : StrongEntity
    {
        int turnCreated;

        /// <summary>
        /// Black holes get 4 as the third base argument and everything else gets 1. whichEntity is
        /// then overwritten with 8 regardless.
        /// </summary>
        public Placeholder(Vector3 pos, int whichEntity, Player owner) : base(new VertexPoint(pos, Color.White, 1.0f), 1.0f, (whichEntity == BLACK_HOLE ? 4 : 1), 1.0f, 1.0f, owner, true) {
            this.whichEntity = 8;

            turnCreated = NetworkManager.Instance.currentTurn;
        }

        public override void Update(float deltaT)
        {
            if (NetworkManager.Instance.currentTurn >= turnCreated + 2) {
                destroyed = true;
            }
        }
    }
}
