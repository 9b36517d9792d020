/*
 * A timed explosion effect made of four parts: a quad shockwave that grows while fading, a
 * point-sprite flash shown only early in its life, and particle systems for debris and mist.
 * Update turns the remaining lifetime into a fraction running from 1 down to 0, and that fraction
 * drives the shockwave and flash sizes. Draw renders the shockwave and flash with blending that
 * adds to the destination colour, then draws the particles. The entity is marked destroyed when
 * the debris system reports destroyed, not when the lifetime reaches zero.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Explosion : Entity
    {
        private const int NUM_DEBRIS_PARTICLES = 1000;
        private const int NUM_MIST_PARTICLES = 7;

        public ParticleSystem debris;
        public ParticleSystem mist;

        private float lifetime;
        private float initialLifetime;
        private float lifetimeFraction;

        private VertexPoint[] shockwaveVertex;
        private VertexPoint[] flashVertex;
        private float size;

        public Explosion(Vector3 position, float size, float lifetime) : 
            base(new VertexPoint(position, Color.White, 0), null)
        {
            this.size = size;
            this.lifetime = lifetime;
            this.initialLifetime = lifetime;
            this.lifetimeFraction = 1;
            this.whichEntity = (int)LSystemGame.EntityID.Explosion;
            
            // Corner UVs are listed in triangle-strip order, so the four shockwave vertices make
            // two triangles that cover the whole texture.
            Vector2[] UVs = new Vector2[]
            {
                new Vector2(0,0),
                new Vector2(1,0),
                new Vector2(0,1),
                new Vector2(1,1)
            };

            shockwaveVertex = new VertexPoint[4];
            for (int i = 0; i < 4; i++)
            {
                shockwaveVertex[i] = new VertexPoint(position, Color.White, 0);
                shockwaveVertex[i].Texcoord = UVs[i];
            }
            this.flashVertex = new VertexPoint[]{new VertexPoint(position, Color.White, 0)};

            if (debris == null) // only create one debris system
            {
                debris = new ParticleSystem(NUM_DEBRIS_PARTICLES);
                debris.Initialize(position, LSystemGame.instance.debrisTex,
                    0.225f * size, 0.75f * size, 0.0053f * size, 0.043f * size, lifetime,
                    false, true, false, Color.White);
            }

            mist = new ParticleSystem(NUM_MIST_PARTICLES);
            mist.Initialize(position, LSystemGame.instance.mistTex,
                0.135f * size, 0.27f * size, 0.5f * size, 1 * size, lifetime,
                true, false, false, Color.White);
        }

        public override void Draw(float deltaT)
        {
            // Depth writes are off and the destination colour is kept and added to, so overlapping
            // glowing layers build up instead of hiding each other.
            LSystemGame.instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;
            LSystemGame.instance.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaTestEnable = false;

            // The shockwave is drawn as a two-triangle strip, so point sprites are turned off for
            // it and back on for the single-point flash.
            LSystemGame.instance.GraphicsDevice.RenderState.PointSpriteEnable = false;

            LSystemGame.instance.pointEffect.Parameters["SpriteTexture"].SetValue(LSystemGame.instance.shockwaveTex);
            LSystemGame.instance.pointEffect.CommitChanges();
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[(int)LSystemGame.PointEffectTechniques.Shockwave].Begin();
            LSystemGame.instance.GraphicsDevice.DrawUserPrimitives(PrimitiveType.TriangleStrip, shockwaveVertex, 0, 2);
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[(int)LSystemGame.PointEffectTechniques.Shockwave].End();

            LSystemGame.instance.GraphicsDevice.RenderState.PointSpriteEnable = true;

            LSystemGame.instance.pointEffect.Parameters["SpriteTexture"].SetValue(LSystemGame.instance.flashTex);
            LSystemGame.instance.pointEffect.CommitChanges();
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[(int)LSystemGame.PointEffectTechniques.FlashBang].Begin();
            LSystemGame.instance.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, flashVertex, 0, 1);
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[(int)LSystemGame.PointEffectTechniques.FlashBang].End();

            debris.Draw(deltaT);
            mist.Draw(deltaT);
        }

        public override void Update(float deltaT)
        {
            lifetime -= deltaT;
            if (debris.destroyed)
            {
                destroyed = true;
            }

            // The fraction is clamped at 0 so size and alpha stop changing once the lifetime is
            // spent, while the debris may still be running; e.g. 0.5 left of 2 gives 0.25.
            lifetimeFraction = System.Math.Max(0f, lifetime / initialLifetime);
            for (int i = 0; i < shockwaveVertex.Length; i++)
            {
                // The shockwave grows linearly to full size while its alpha falls with the square
                // of the fraction; at fraction 0.5 it is half size with alpha 63, after the byte
                // cast truncates 63.75.
                shockwaveVertex[i].size = size * (1 - lifetimeFraction);
                shockwaveVertex[i].Color.A = (byte)(lifetimeFraction * lifetimeFraction * 255);
            }

            // The flash has size only while the fraction squared is above 0.75, i.e. a fraction
            // above about 0.866. At fraction 1 it is (1 − 0.75) × 4 = 1 times size × 0.053, and it
            // shrinks to 0 at that threshold.
            flashVertex[0].size = System.Math.Max(0f, (lifetimeFraction * lifetimeFraction - 0.75f) * 4) * size * 0.053f;

            debris.Update(deltaT);
            mist.Update(deltaT);

            base.Update(deltaT);
        }
    }
}
