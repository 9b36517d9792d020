/*
 * Forms a tree of UI elements, each owning its InnerElements list, and walks it in four recursive
 * passes: Init, Update, TestMouse and Draw, each visiting children in list order. Update,
 * TestMouse and Draw stop at a hidden element, which skips its whole subtree. Draw does the
 * layout: it turns pos and size into the screen-space topLeft and scaledSize from the container
 * rectangle and scale it is given. It then passes its own rectangle and combined opacity to its
 * children. TestMouse hit-tests against the rectangle from the latest Draw, so it sees last
 * frame's layout and an empty rectangle before any draw.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// Base class of every UI element: laid out inside its container on a 1920x1080 base that is scaled
    /// to the back buffer, draws an image or a text, and holds inner elements drawn inside its rectangle
    /// </summary>
    public class UIObject
    {
        public enum HAlign { Left, Center, Right, Fill }
        public enum VAlign { Top, Center, Bottom, Fill }
        public enum ContentType { Image, Text, Structural }

        public static SpriteFont defaultFont;
        public static Color bodyFontColor = new Color(170, 195, 230), HUDFontColor = new Color(140, 210, 255), LogFontColor = new Color(255, 225, 140);

        public List<UIObject> InnerElements;
        /// <summary>
        /// Set only for elements in the list given to the constructor; children added later with
        /// InnerElements.Add keep null.
        /// </summary>
        public UIObject parent;
        public bool hidden;
        public float opacity = 1;
        /// <summary>
        /// pos and size are unscaled, while scaledSize and topLeft are screen pixels written by
        /// Draw.
        /// </summary>
        public Vector2 pos, size, scaledSize, topLeft;
        /// <summary>
        /// The texture name for Image and the drawn string for Text; ignored for Structural.
        /// </summary>
        public string param;
        public SpriteFont font;
        public Color color;

        HAlign hAlign;
        VAlign vAlign;
        bool testsMouse;
        ContentType contentType;

        public UIObject(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign, bool testsMouse, ContentType contentType, string param)
            : this(pos, size, hAlign, vAlign, testsMouse, contentType, param, new List<UIObject>())
        { }

        public UIObject(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign, bool testsMouse, ContentType contentType, string param, List<UIObject> InnerElements)
        {
            this.pos = pos;
            this.size = size;
            this.hAlign = hAlign;
            this.vAlign = vAlign;
            this.testsMouse = testsMouse;
            this.contentType = contentType;
            this.param = param;
            this.InnerElements = InnerElements;
            // defaultFont is read at construction, so setting it later doesn't change existing
            // elements.
            font = defaultFont ?? LSystemGame.instance.font;
            color = contentType == ContentType.Text ? new Color(225, 235, 255) : Color.White;

            foreach (UIObject innerElement in InnerElements)
            {
                innerElement.parent = this;
            }
        }

        public virtual void Init()
        {
            for (int i = 0; i < InnerElements.Count; i++)
            {
                InnerElements[i].Init();
            }
        }

        public virtual void Update(float deltaT)
        {
            if (hidden)
            {
                return;
            }

            for (int i = 0; i < InnerElements.Count; i++)
            {
                InnerElements[i].Update(deltaT);
            }
        }

        public virtual void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        { }

        public void TestMouse(MouseState mouseState, MouseState lastMouseState)
        {
            if (hidden)
            {
                return;
            }

            if (testsMouse)
            {
                // Called for every mouse-testing element that isn't hidden, whether the pointer is
                // inside or not; points on the edges count as inside.
                OnMouseOver(mouseState, lastMouseState, mouseState.X >= topLeft.X && mouseState.X <= topLeft.X + scaledSize.X
                    && mouseState.Y >= topLeft.Y && mouseState.Y <= topLeft.Y + scaledSize.Y);
            }

            for (int i = 0; i < InnerElements.Count; i++)
            {
                InnerElements[i].TestMouse(mouseState, lastMouseState);
            }
        }

        public virtual void Draw(SpriteBatch sb, Vector2 origin, Vector2 containerSize, float scale, float cumulativeOpacity)
        {
            if (hidden)
            {
                return;
            }

            scaledSize = size * scale;
            topLeft.X = Align((int)hAlign, origin.X, containerSize.X, pos.X * scale, size.X, ref scaledSize.X);
            topLeft.Y = Align((int)vAlign, origin.Y, containerSize.Y, pos.Y * scale, size.Y, ref scaledSize.Y);
            // Opacity multiplies down the tree: a parent at 0.5 and a child at 0.6 draw the child
            // at 0.3.
            cumulativeOpacity = MathHelper.Clamp(cumulativeOpacity * opacity, 0, 1);
            Color tint = new Color(color.R, color.G, color.B, (byte)(color.A * cumulativeOpacity));

            if (contentType == ContentType.Image && !string.IsNullOrEmpty(param))
            {
                sb.Draw(TextureLoader.LoadTexture(param), new Rectangle((int)topLeft.X, (int)topLeft.Y, (int)scaledSize.X, (int)scaledSize.Y), tint);
            }
            else if (contentType == ContentType.Text && !string.IsNullOrEmpty(param))
            {
                sb.DrawString(font, param, topLeft, tint, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
            }

            // Children draw after this element, so they cover it, and later list entries cover
            // earlier ones.
            for (int i = 0; i < InnerElements.Count; i++)
            {
                InnerElements[i].Draw(sb, topLeft, scaledSize, scale, cumulativeOpacity);
            }
        }

        // align is HAlign or VAlign as an int: Left/Top, Center, Right/Bottom, Fill
        static float Align(int align, float origin, float container, float pos, float size, ref float scaledSize)
        {
            // Fill only acts on a zero size, stretching from the already scaled pos to the
            // container's end: pos 100 in a 1920 container gives 1820. Fill with a nonzero size
            // lays out like Left.
            if (align == 3 && size == 0)
            {
                scaledSize = container - pos;
            }

            // A Center example: container 1920, scaled width 500, pos 0 and origin 0 give 710.
            return origin + pos + (align == 1 ? (container - scaledSize) / 2 : align == 2 ? container - scaledSize : 0);
        }
    }
}
