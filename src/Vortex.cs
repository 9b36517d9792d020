/*
 * Swirling point-sprite effect entity wrapping a 200-particle looping ParticleSystem. Update
 * forwards time and marks the entity destroyed once the particles finish, and die starts that
 * fade.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class Vortex : Entity
    {
        const int NUM_PARTICLES = 200;
        public ParticleSystem particles;
        public Vortex(Vector3 position, float size, float lifetime, Color color)
            : base(new VertexPoint(position, Color.White, 0f), null)
        {
            whichEntity = 8;
            if (particles == null)
            {
                particles = new ParticleSystem(NUM_PARTICLES);
                // Both speeds are half of size, and particle sizes span 0.0071 to 0.284 of it, so
                // size 10 gives speed 5 and sizes from 0.071 to 2.84.
                particles.Initialize(position, LSystemGame.instance.vortexTex, size * 0.5f, size * 0.5f, size * 0.0071f, size * 0.284f, lifetime, false, false, true, color);
            }
        }

        public override void Draw(float deltaT)
        {
            // Additive blending without depth writes lets overlapping sprites brighten each other
            // instead of hiding one another.
            LSystemGame.instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            LSystemGame.instance.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaTestEnable = false;
            LSystemGame.instance.GraphicsDevice.RenderState.PointSpriteEnable = true;
            particles.Draw(deltaT);
        }

        public override void Update(float deltaT)
        {
            particles.Update(deltaT);
            if (particles.destroyed)
                destroyed = true;
            base.Update(deltaT);
        }
        public void die()
        {
            particles.Die();
        }
    }
}
