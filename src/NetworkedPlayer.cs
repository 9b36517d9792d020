/*
 * Queues a networked player's builds as turn-stamped commands instead of building at once.
 * buildEntity checks energy, places a visible placeholder, stores the command locally and sends it
 * through NetworkManager. ExecuteCommands later performs every queued command whose turn has been
 * reached by calling the base Player build.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    internal class NetworkedPlayer : Player
    {
        /// <summary>
        /// Holds local and sent commands until ExecuteCommands reaches their turn.
        /// </summary>
        List<BuildCommand> commandList = new List<BuildCommand>();

        public NetworkedPlayer(float startingEnergy, LSystemGame parent, string name, string possessiveName, Color color)
            : base(startingEnergy, parent, name, possessiveName, color)
		{
        }

        public void AddCommand(BuildCommand command)
        {
            commandList.Add(command);
        }

        /// <summary>
        /// Always returns true, even when energy is too low and nothing is queued.
        /// </summary>
        public override bool buildEntity(int whichEntity, Vector3 position)
        {
            if (energy >= Entity.costs[whichEntity])
            {
                BuildCommand bc = new BuildCommand();
                bc.turn = NetworkManager.Instance.currentTurn;
                bc.whichEntity = whichEntity;
                Placeholder p = new Placeholder(position, whichEntity, this);
                LSystemGame.instance.placeholders.Add(p);
                // The position comes from the placeholder's fPos instead of the raw argument, so
                // the stored and sent command carry the same value that ExecuteCommands later
                // builds at.
                bc.fPos = p.fPos;
                AddCommand(bc);
                NetworkManager.Instance.SendBuildCommand(bc);
                // Sounds and the energy message are only played for the player this machine
                // controls.
                if (this == parent.players[parent.userPlayerIndex])
                {
                    SoundManager.Instance.PlaySound("build", position);
                }
            }
            else if (this == parent.players[parent.userPlayerIndex])
            {
                Log.WriteLine("Not enough energy");
                SoundManager.Instance.PlayUISound("notenoughenergy");
            }
            return true;
        }

        /// <summary>
        /// Commands are run in list order. For turn 4 and commands stamped [3, 5, 3], the first and
        /// third run and [5] stays queued.
        /// </summary>
        public void ExecuteCommands(int turn)
        {
            for (int i = 0; i < commandList.Count; i++)
            {
                BuildCommand bc = commandList[i];
                if (bc.turn <= turn)
                {
                    base.buildEntity(bc.whichEntity, bc.fPos.toVector3());
                    commandList.RemoveAt(i);
                    // Removal shifts later items down one place, so stepping back keeps the next
                    // command from being skipped.
                    i--;
                }
            }
        }
    }
}
