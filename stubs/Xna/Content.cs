// Stand-in for the XNA Framework 3.1: the content manager. Reads <name>.png as Texture2D and an XNA
// <name>.spritefont descriptor as SpriteFont, under RootDirectory beside the program; an Effect needs no file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();
        public string RootDirectory { get; set; } = "";

        /// <summary>
        /// This stub's constructor takes no arguments, while XNA's public ContentManager
        /// constructor takes an IServiceProvider.
        /// </summary>
        internal ContentManager()
        {
        }

        public T Load<T>(string assetName)
        {
            string name = Path.Combine(RootDirectory, assetName).Replace('\\', '/');
            object asset;
            if (!loaded.TryGetValue(name, out asset))
            {
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, name);
                if (typeof(T) == typeof(Effect))
                {
                    asset = new Effect();
                }
                else if (typeof(T) == typeof(Texture2D))
                {
                    asset = new Texture2D(new Bitmap(Check(path + ".png")));
                }
                else if (typeof(T) == typeof(SpriteFont))
                {
                    asset = new SpriteFont(Check(path + ".spritefont"));
                }
                else
                {
                    throw new NotSupportedException(typeof(T).Name);
                }
                loaded[name] = asset;
            }
            return (T)asset;
        }

        static string Check(string path)
        {
            if (!File.Exists(path))
            {
                // A missing asset throws FileNotFoundException in this stub, where XNA's
                // ContentManager throws ContentLoadException.
                throw new FileNotFoundException("Content not found: " + path, path);
            }
            return path;
        }
    }
}
