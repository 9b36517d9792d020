/*
 * Simulates particles drawn as point sprites, either as a one-shot burst or as a looping vortex.
 * The constructor allocates the per-particle arrays once, and Initialize seeds positions, sizes,
 * velocities and colors and can reuse them. Update advances one shared lifetime that sets every
 * particle's position, size and alpha. Die starts a vortex's fade, and destroyed tells the owner
 * the system has finished.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;


namespace LSystemSpace
{
    public class ParticleSystem
    {
        private const int TRAILLENGTH = 8;
        private static Random r = new Random();
        public VertexPoint[] particles;
        Vector3[] velocities;
        float[] sizes;
        float[] lifetimeOffsets;

        Vector3 emitterPos;
        Texture2D texture;
        float minSpeed;
        float maxSpeed;
        float minSize;
        float maxSize;
        float lifetime;
        float initialLifeTime;

        Int32 numParticles;
        public bool destroyed;

        bool expand;
        bool vortex;

        public bool dying;
        float timeofdeath;

        public ParticleSystem(Int32 numParticles)
        {
            this.numParticles = numParticles;
            particles = new VertexPoint[numParticles];
            velocities = new Vector3[numParticles];
            sizes = new float[numParticles];
            for (int i = 0; i < numParticles; i++)
                particles[i] = new VertexPoint();
        }

        public void Initialize(Vector3 emitterPos, Texture2D texture, float minSpeed, float maxSpeed, float minSize, float maxSize, float lifeTime, bool expand, bool trails, bool vortex, Color color)
        {
            destroyed = false;
            this.emitterPos = emitterPos;
            this.texture = texture;
            this.minSpeed = minSpeed;
            this.maxSpeed = maxSpeed;
            this.minSize = minSize;
            this.maxSize = maxSize;
            this.lifetime = lifeTime;
            this.initialLifeTime = lifetime;
            this.expand = expand;
            this.vortex = vortex;
            if (vortex)
                this.lifetimeOffsets = new float[numParticles];
            for (int i = 0; i < numParticles; i++)
            {
                particles[i].Color = new Color(255, 255, 255, 0);
                particles[i].Position = emitterPos;
                // One draw sets both size and speed. temp squared weights size toward maxSize,
                // while temp weights speed toward minSpeed, so large particles move slowly. temp
                // 0.5 gives size 0.25 max + 0.75 min and a speed halfway between the two.
                float temp = (float)r.NextDouble();
                particles[i].size = maxSize * temp * temp + minSize * (1 - temp * temp);
                sizes[i] = particles[i].size;
                velocities[i] = Utility.randomVector(r) * (minSpeed * temp + maxSpeed * (1 - temp));
                
                // A trail fills up to seven slots after head i. Each slot is 0.75 the size of the
                // one before, takes the previous velocity slowed by up to 15% plus a small jitter,
                // and gets randomly reduced color channels. i then jumps by 2 * TRAILLENGTH plus
                // the loop step, putting the next head 17 slots later.
                if(trails)
                {
                    float scale = 1;
                    for (int j = i + 1; j < numParticles && j < i + TRAILLENGTH; j++)
                    {
                        scale *= 0.75f;
                        particles[j].Position = emitterPos;
                        particles[j].size = particles[i].size * scale;
                        sizes[j] = particles[j].size;
                        velocities[j] = velocities[j - 1] * (1 - (float)r.NextDouble() * 0.15f) + Utility.randomVector(r) * maxSpeed * 0.02f;
                        particles[j].Color = new Color((byte)(particles[j-1].Color.R * (r.NextDouble() * 0.5 + 0.5)), (byte)(particles[j - 1].Color.G * (r.NextDouble() * 0.4 + 0.6)), (byte)(particles[j - 1].Color.B * (r.NextDouble() * 0.3 + 0.7)));
                    }
                    i += TRAILLENGTH * 2;
                }

                if(vortex && i < numParticles)
                {
                    // The offset in [0, 1) staggers each particle's phase, and the start position
                    // is nudged along its velocity divided by initialLifeTime.
                    lifetimeOffsets[i] = (float)r.NextDouble();
                    particles[i].Position += velocities[i] / initialLifeTime;
                    particles[i].Color = color;
                }
            }
        }

        public void Update(float deltaT)
        {
            lifetime -= deltaT;
            // A burst is destroyed once lifetime runs out. A vortex wraps lifetime by one period
            // to loop; once dying, it lets lifetime go negative and ends only below minus one
            // period, for example below -0.92 for a period of 0.92.
            if (lifetime <= 0)
            {
                if (vortex)
                {
                    if (!dying)
                        lifetime += initialLifeTime;
                    else
                    {
                        if (-lifetime > initialLifeTime)
                            destroyed = true;
                    }
                }
                else
                    destroyed = true;

            }
            float multiplier;
            if (!vortex)
                multiplier = Math.Max(0,lifetime / initialLifeTime);
            else
                multiplier = lifetime / initialLifeTime;
            for (int i = 0; i < numParticles; i++)
            {
                if (!vortex)
                    particles[i].Position += deltaT * velocities[i] / initialLifeTime;
                else
                    particles[i].Position = emitterPos + velocities[i] / initialLifeTime * ((multiplier + lifetimeOffsets[i]) % 1);

                // Non-expanding bursts grow from sizes - minSize to full size, and expanding ones
                // grow from 0. Both fade alpha with multiplier squared, so 0.5 gives 63.
                if (!expand && !vortex)
                {
                    particles[i].size = Math.Max(0, sizes[i] - multiplier * minSize);
                    particles[i].Color.A = (byte)(multiplier * multiplier * 255);
                }
                else if (!vortex)
                {
                    particles[i].size = sizes[i] * (1 - multiplier);
                    particles[i].Color.A = (byte)(multiplier * multiplier * 255);
                }
                else
                {
                    float tempMult = (multiplier + lifetimeOffsets[i]) % 1;

                    // A particle is largest and most opaque near the center, where the phase is
                    // small, and larger particles are dimmed by up to half. While dying, a
                    // particle shows only while multiplier + offset exceeds the death multiplier
                    // by more than 0.5. Particles with offsets at or below 0.5 vanish at once, and
                    // the rest are gone within half a period.
                    if (!dying || multiplier + lifetimeOffsets[i] - timeofdeath / initialLifeTime > 0.5f)
                    {
                        particles[i].size = sizes[i] * (1 - tempMult);
                       particles[i].Color.A = (byte)((1 - tempMult) * (1 - tempMult) * 255 * (1 - sizes[i] / (2 * maxSize)));
                      }
                      else
                      {
                          particles[i].size = 0;
                      }
                }
                
            }
        }
        public void Draw(float deltaT)
        {
            LSystemGame.instance.pointEffect.Parameters["SpriteTexture"].SetValue(texture);
            LSystemGame.instance.pointEffect.CommitChanges();
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[9].Begin();
            LSystemGame.instance.GraphicsDevice.DrawUserPrimitives(PrimitiveType.PointList, particles, 0, numParticles);
            
            LSystemGame.instance.pointEffect.CurrentTechnique.Passes[9].End();
        }

        public void Die()
        {
            dying = true;
            timeofdeath = lifetime;
        }
    }
}
