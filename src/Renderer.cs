using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

namespace LSystemSpace
{
    public class Renderer
    {
        static Renderer instance;
        public static Renderer Instance { get { return instance; } }

        /// <summary>
        /// Repeated calls return the first Renderer.
        /// </summary>
        public static Renderer CreateInstance()
        {
            if (instance == null)
                instance = new Renderer();
            
            return instance;
        }

        public void SetGammaRamp(float exponent)
        {
            // Each of the 256 entries is (i/255)^exponent scaled to 65535. With exponent 2, entry
            // 128 is about 16512, so an exponent above 1 darkens the midtones.
            short[] ramp = new short[256];
            for (int i = 0; i < 256; i++)
                ramp[i] = (short)(Math.Pow(i / 255d, exponent) * 65535d);

            GammaRamp r = new GammaRamp();
            r.SetBlue(ramp);
            r.SetGreen(ramp);
            r.SetRed(ramp);

            LSystemGame.instance.GraphicsDevice.SetGammaRamp(true, r);

            // To apply our new gamma saturation ramp we need to call this (yes I know its retarded but
            // if you don't call this then your gamme saturation ramp won't apply)
            LSystemGame.instance.graphics.ApplyChanges();
        }

        public void FullScreenBlit()
        {
            // The caller's vertex declaration is restored afterwards, so the blit leaves that
            // device state as it found it.
            VertexDeclaration previous = LSystemGame.instance.GraphicsDevice.VertexDeclaration;

            //Draws a  full-screen quad 
            LSystemGame.instance.GraphicsDevice.VertexDeclaration = LSystemGame.instance.skyboxVertexDeclaration;
            // Two triangles in a strip, from the four FullScreenQuad vertices, cover the screen.
            LSystemGame.instance.GraphicsDevice.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, FullScreenQuad.Vertices, 0, 2);

            LSystemGame.instance.GraphicsDevice.VertexDeclaration = previous;
        }
    }
}
