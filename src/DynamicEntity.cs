/*
 * Gives an entity speed and acceleration and moves it with constant-acceleration kinematics on
 * each Update. It keeps two sets of state. The avatar, and every entity outside multiplayer mode,
 * use Vector3 speed and acceleration with the frame's deltaT. Other entities in multiplayer use
 * fSpeed, fAcceleration and fPos with a fixed timestep, and vertex.Position is then copied from
 * fPos. Avatar sets speed and acceleration before calling this Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using System.Windows.Forms;

namespace LSystemSpace
{
    public class DynamicEntity : Entity
    {
		public Vector3 speed;
		public Vector3 acceleration;

        /// <summary>
        /// These are used only by the fixed-timestep branch; speed and acceleration are ignored
        /// there.
        /// </summary>
        public FVector3 fSpeed;
        public FVector3 fAcceleration;

		public DynamicEntity(VertexPoint position, Player owner) : base(position, owner)
		{
			speed = Vector3.Zero;
			acceleration = Vector3.Zero;
		}

		// updates the positions of the dynamic objects
		// deltaT is the time since the last frame was rendered
		// s = ut + at^2/2
		// v = u + at
		public override void Update(Single deltaT)
		{
            // The else branch ignores deltaT and always advances by
            // LSystemGame.F_INT_SIMULATION_TIMESTEP, so its result does not depend on frame time.
            if (whichEntity == AVATAR || !LSystemGame.instance.multiplayerMode)
            {
                // The new speed is held aside because the position step still needs the old speed
                // u. For example, u=2, a=4, t=0.5 gives s=1+0.5=1.5 and v=4.
                Vector3 newSpeed = speed + acceleration * deltaT;
                vertex.Position += (speed * deltaT + acceleration * deltaT * deltaT / 2);
                speed = newSpeed;
            }
            else {
                FVector3 newSpeed = fSpeed;
                newSpeed.X += fAcceleration.X * LSystemGame.F_INT_SIMULATION_TIMESTEP;
                newSpeed.Y += fAcceleration.Y * LSystemGame.F_INT_SIMULATION_TIMESTEP;
                newSpeed.Z += fAcceleration.Z * LSystemGame.F_INT_SIMULATION_TIMESTEP;

                fPos.X += (fSpeed.X * LSystemGame.F_INT_SIMULATION_TIMESTEP + fAcceleration.X * LSystemGame.F_INT_SIMULATION_TIMESTEP * LSystemGame.F_INT_SIMULATION_TIMESTEP / 2);
                fPos.Y += (fSpeed.Y * LSystemGame.F_INT_SIMULATION_TIMESTEP + fAcceleration.Y * LSystemGame.F_INT_SIMULATION_TIMESTEP * LSystemGame.F_INT_SIMULATION_TIMESTEP / 2);
                fPos.Z += (fSpeed.Z * LSystemGame.F_INT_SIMULATION_TIMESTEP + fAcceleration.Z * LSystemGame.F_INT_SIMULATION_TIMESTEP * LSystemGame.F_INT_SIMULATION_TIMESTEP / 2);

                fSpeed = newSpeed;

                // vertex.Position is overwritten from fPos, so in this branch fPos is the position
                // that persists.
                vertex.Position = fPos.toVector3();
            }
		}
    }
}
