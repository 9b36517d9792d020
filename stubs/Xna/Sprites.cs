// Stand-in for the XNA Framework 3.1: textures, render targets, SpriteFont and SpriteBatch, drawn with
// System.Drawing into the device's current bitmap (back buffer or render target).
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Globalization;
using System.Xml;
using D = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public abstract class Texture
    {
    }

    public class Texture2D : Texture
    {
        internal readonly Bitmap bmp;
        public int Width => bmp.Width;
        public int Height => bmp.Height;

        internal Texture2D(Bitmap bitmap)
        {
            bmp = bitmap;
        }
    }

    public enum SurfaceFormat { Color }

    public class RenderTarget2D
    {
        internal readonly Texture2D texture;

        public RenderTarget2D(GraphicsDevice device, int width, int height, int numberLevels, SurfaceFormat format)
        {
            texture = new Texture2D(new Bitmap(width, height));
            using (D.Graphics g = D.Graphics.FromImage(texture.bmp))
            {
                g.Clear(D.Color.Black);
            }
        }

        public Texture2D GetTexture() => texture;
    }

    public class SpriteFont
    {
        internal static readonly StringFormat Format = (StringFormat)StringFormat.GenericTypographic.Clone();
        static readonly D.Graphics measure = D.Graphics.FromImage(new Bitmap(1, 1));
        internal readonly Font font;

        static SpriteFont()
        {
            Format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            measure.TextRenderingHint = TextRenderingHint.AntiAlias;
        }

        internal SpriteFont(string path)
        {
            XmlDocument x = new XmlDocument();
            x.Load(path);
            Func<string, string> get = n => x.GetElementsByTagName(n)[0].InnerText.Trim();
            float size = float.Parse(get("Size"), CultureInfo.InvariantCulture);
            FontStyle style = (FontStyle)Enum.Parse(typeof(FontStyle), get("Style"), true);
            try
            {
                font = new Font(new FontFamily(get("FontName")), size, style, GraphicsUnit.Pixel);
            }
            catch (ArgumentException)
            {
                font = new Font(FontFamily.GenericSansSerif, size, style, GraphicsUnit.Pixel);
            }
        }

        /// <summary>
        /// This stub measures with GDI+ typographic layout, so sizes can differ from XNA's, which
        /// come from the font's compiled glyph widths and line spacing.
        /// </summary>
        public Vector2 MeasureString(string text)
        {
            lock (measure)
            {
                SizeF s = measure.MeasureString(text, font, PointF.Empty, Format);
                return new Vector2(s.Width, s.Height);
            }
        }
    }

    public enum SpriteBlendMode { AlphaBlend }

    public enum SpriteSortMode { Deferred }

    public enum SaveStateMode { SaveState }

    public enum SpriteEffects { None }

    public class SpriteBatch
    {
        readonly GraphicsDevice device;
        D.Graphics g;

        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
            device = graphicsDevice;
        }

        /// <summary>
        /// This stub ignores the three modes and draws each call straight into the bitmap, while
        /// XNA in Deferred mode holds the sprites and draws them at End.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
            g = D.Graphics.FromImage(device.Target);
            g.TextRenderingHint = TextRenderingHint.AntiAlias;
            g.PixelOffsetMode = PixelOffsetMode.Half;
        }

        public void End()
        {
            g.Dispose();
            g = null;
        }

        public void Draw(Texture2D texture, Rectangle destination, Color color)
        {
            if (color.A == 0)
            {
                return;
            }
            using (ImageAttributes a = new ImageAttributes())
            {
                a.SetWrapMode(WrapMode.TileFlipXY);
                if ((color.R & color.G & color.B & color.A) != 255)
                {
                    a.SetColorMatrix(new ColorMatrix { Matrix00 = color.R / 255f, Matrix11 = color.G / 255f, Matrix22 = color.B / 255f, Matrix33 = color.A / 255f });
                }
                g.DrawImage(texture.bmp, new D.Rectangle(destination.X, destination.Y, destination.Width, destination.Height), 0, 0, texture.Width, texture.Height, GraphicsUnit.Pixel, a);
            }
        }

        public void DrawString(SpriteFont font, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
            if (color.A == 0 || scale <= 0)
            {
                return;
            }
            GraphicsState s = g.Save();
            g.TranslateTransform(position.X, position.Y);
            g.RotateTransform(rotation * 180 / (float)Math.PI);
            g.ScaleTransform(scale, scale);
            using (SolidBrush b = new SolidBrush(D.Color.FromArgb(color.A, color.R, color.G, color.B)))
            {
                g.DrawString(text, font.font, b, -origin.X, -origin.Y, SpriteFont.Format);
            }
            g.Restore(s);
        }
    }
}
