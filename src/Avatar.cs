/*
 * Drives the player's avatar each frame from its public movement-state fields. The forward/back
 * and left/right states become a force in the camera's frame, the existing speed is steered toward
 * that force, and a pull toward the nearest point from findClosestPoint keeps the avatar near the
 * surface. Update only reads the state fields and getsBoost and writes speed and acceleration,
 * then hands integration to DynamicEntity.Update.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
	public class Avatar : DynamicEntity
	{
        /// <summary>
        /// The two axes have separate states so forward/back and strafing can combine into a
        /// diagonal.
        /// </summary>
        public enum ForwardBackwardState {
            MovingForward, MovingBackwards, Stopping
        }
        public enum LeftRightState {
            MovingLeft, MovingRight, Stopping
        }

        public ForwardBackwardState currentFBState = ForwardBackwardState.Stopping;
        public LeftRightState currentLRState = LeftRightState.Stopping;
        public bool getsBoost = false;

        public Avatar(Vector3 position, Player owner) : base(new VertexPoint(position, Color.White, 2.0f), owner) {
            whichEntity = AVATAR;
            emitsSound = true;
            constantSound = SoundManager.Instance.avatarSounds;
        }

        public override void Update(float deltaT)
        {
            // Acceleration is rebuilt from zero every frame, so forces from earlier frames never
            // carry over.
            acceleration = Vector3.Zero;
            
            Vector3 nearestPoint = findClosestPoint();//point on the surface of the planet that is nearest to the avatar

            // In local terms +Z is forward and +X is left; the camera matrix maps this into world
            // space further down.
            Vector3 direction = Vector3.Zero; //Accumulate the direction the avatar is moving.

            // Compute the direction in which the player is trying to move.
            if (currentFBState == ForwardBackwardState.MovingForward) {
                direction += new Vector3(0.0f, 0.0f, 1.0f);
            }
            else if (currentFBState == ForwardBackwardState.MovingBackwards) {
                direction -= new Vector3(0.0f, 0.0f, 1.0f);
            }
            else if (currentLRState == LeftRightState.Stopping) {//if the avatar is stopping, the drag assists the movement of the player
                // Reached only when both axes are stopping, because the forward/back state must
                // already be Stopping to get here. Speed and 0.9 go to Utility.interpolateV, and
                // the pull toward the surface uses gain 3.5.
                speed = Utility.interpolateV(speed, Vector3.Zero, 0.9f, deltaT);
                acceleration += (nearestPoint - vertex.Position) * 3.5f;
            }

            if (currentLRState == LeftRightState.MovingLeft) {
                direction += new Vector3(1.0f, 0.0f, 0.0f);
            }
            else if (currentLRState == LeftRightState.MovingRight) {
                direction -= new Vector3(1.0f, 0.0f, 0.0f);
            }

            if (currentFBState != ForwardBackwardState.Stopping || currentLRState != LeftRightState.Stopping) {
                // Normalising first keeps the force size fixed: forward plus left gives (1,0,1),
                // which becomes about (0.707,0,0.707), so the pre-transform force is 12.5 as with
                // a single key.
                Vector3 forceVector = Vector3.Transform(Vector3.Normalize(direction) * 12.5f, LSystemGame.instance.cameraRotationMatrix);
                acceleration = forceVector;

                // This keeps the current speed's magnitude but points it along the new force,
                // giving the target that speed is interpolated toward with 0.8.
                Vector3 normalizedAcceleration = Vector3.Normalize(acceleration) * speed.Length();
                speed = Utility.interpolateV(speed, normalizedAcceleration, 0.8f, deltaT);
                
                // The dot term divided by 12.5² is the pull's projection onto a force of length
                // 12.5. Subtracting it leaves only the part of the surface pull that is
                // perpendicular to the movement, provided the camera transform keeps lengths.
                acceleration += (nearestPoint - vertex.Position) * 3.5f - Vector3.Dot(forceVector, (nearestPoint - vertex.Position) * 3.5f) * forceVector / (12.5f * 12.5f);
            }

            if (getsBoost) {
                // The flag is cleared as soon as it is read, so each time it is set yields exactly
                // one boost of 30 along the movement direction.
                getsBoost = false;
                Vector3 boost = Vector3.Transform(Vector3.Normalize(direction) * 30.0f, LSystemGame.instance.cameraRotationMatrix);
                speed += boost;
            }

            // Zeroing both before base.Update leaves the position unchanged by this frame's
            // integration.
            if (LSystemGame.instance.gameOver) {
                speed = Vector3.Zero;
                acceleration = Vector3.Zero;
            }

			base.Update(deltaT);
		}
	}
}
