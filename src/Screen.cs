/*
 * Groups top-level UI elements and forwards mouse testing, per-frame updates, initialisation and
 * drawing to each element in list order. Drawing scales everything from a 1080-pixel design height
 * to the actual back-buffer height.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// Contains UI elements, used to create screens such as the pause menu or main menu
    /// </summary>
    public class Screen
    {
        public const int BASE_HEIGHT = 1080;
        
        public List<UIObject> elements;

        public Screen(List<UIObject> elements)
        {
            this.elements = elements;
        }

        public void TestMouse(MouseState mouseState, MouseState lastMouseState)
        {
            foreach (UIObject element in elements)
            {
                element.TestMouse(mouseState, lastMouseState);
            }
        }

        public void Draw(GraphicsDevice graphicsDevice, SpriteBatch sb)
        {
            // SaveStateMode.SaveState makes End restore the device states that the sprite batch
            // changed.
            sb.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            // On a 720-pixel back buffer the scale is 720/1080 ≈ 0.667. The full back-buffer size
            // is passed to each element as its available area.
            float scale = graphicsDevice.PresentationParameters.BackBufferHeight / (float)BASE_HEIGHT;
            foreach (UIObject element in elements)
            {
                element.Draw(sb, Vector2.Zero, new Vector2(graphicsDevice.PresentationParameters.BackBufferWidth, graphicsDevice.PresentationParameters.BackBufferHeight), scale, 1);
            }
            sb.End();
        }

        public void Update(float deltaT)
        {
            foreach (UIObject element in elements)
            {
                element.Update(deltaT);
            }
        }

        public void Init()
        {
            foreach (UIObject element in elements)
            {
                element.Init();
            }
        }
    }
}
