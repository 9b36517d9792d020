/*
 * Caches UI textures by id, loading each one from the content folder's UI subfolder through the
 * game's content manager only on its first request.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public static class TextureLoader
    {
        public static Microsoft.Xna.Framework.Graphics.Texture2D LoadTexture(string imageID)
        {
            if (textures.ContainsKey(imageID))
                return textures[imageID];

            Texture2D output = LSystemGame.instance.Content.Load<Texture2D>("Content\\UI\\" + imageID);
            
            textures[imageID] = output;

            return textures[imageID];
        }

        /// <summary>
        /// Shared by all callers; nothing in this class removes entries.
        /// </summary>
        public static Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();
    }
}
