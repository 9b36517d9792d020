/*
 * An expanding, fading billboard entity. Four vertices at one position, each with a texture
 * corner, form a quad whose size grows from 0 to the given size while alpha falls with the square
 * of the remaining life. Update ages it and marks it destroyed once its lifetime runs out. Draw
 * renders the quad additively without depth writes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Shockwave : Entity
    {
        private float lifetime;
        private float initialLifetime;
        private float lifetimeFraction;
        private VertexPoint[] shockwaveVertex;
        private float size;

        public Shockwave(Vector3 position, float size, Color color, float lifetime)
            : base(new VertexPoint(position, Color.White, 0), null)
        {
            this.size = size;
            this.lifetime = lifetime;
            this.initialLifetime = lifetime;
            lifetimeFraction = 1f;
            this.whichEntity = 8;

            // The corner order suits a two-triangle strip covering the texture.
            Vector2[] shockwaveTexcoords = new Vector2[]{
				new Vector2(0,0),
				new Vector2(1,0),
				new Vector2(0,1),
				new Vector2(1,1)
			};

            shockwaveVertex = new VertexPoint[4];
            for (int i = 0; i < 4; i++)
            {
                shockwaveVertex[i] = new VertexPoint(position, color, 0);
                shockwaveVertex[i].Texcoord = shockwaveTexcoords[i];
            }
        }

        public override void Draw(float deltaT)
        {
            // Turning off depth writes keeps the transparent quad from hiding later draws;
            // DestinationBlend One adds its colour onto the scene.
            LSystemGame.instance.GraphicsDevice.RenderState.DepthBufferWriteEnable = false;

            LSystemGame.instance.GraphicsDevice.RenderState.DestinationBlend = Blend.One;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaBlendEnable = true;
            LSystemGame.instance.GraphicsDevice.RenderState.AlphaTestEnable = false;
            LSystemGame.instance.GraphicsDevice.RenderState.PointSpriteEnable = false;
            LSystemGame.instance.pointEffect.Parameters["SpriteTexture"].SetValue(LSystemGame.instance.defenderShockwaveTex);
            LSystemGame.instance.pointEffect.CommitChanges();

            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[11].Begin();
            LSystemGame.instance.GraphicsDevice.DrawUserPrimitives<VertexPoint>(PrimitiveType.TriangleStrip, shockwaveVertex, 0, 2);
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[11].End();
        }

        public override void Update(float deltaT)
        {
            lifetime -= deltaT;
            if (lifetime <= 0)
                destroyed = true;

            // Clamped at 0 so that an overshooting final step gives full size and zero alpha, not
            // negative values.
            lifetimeFraction = Math.Max(0, lifetime / initialLifetime);

            for (int i = 0; i < shockwaveVertex.Length; i++)
            {
                shockwaveVertex[i].size = size * (1 - lifetimeFraction);
                // Halfway through its life the fraction is 0.5, giving size 0.5 × size and alpha
                // 255 × 0.25 = 63.75, truncated to 63.
                shockwaveVertex[i].Color.A = (byte)((255) * lifetimeFraction * lifetimeFraction);
            }
            base.Update(deltaT);
        }
    }
}
