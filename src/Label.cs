/*
 * Text labels sized from their font's measured string, plus a label that copies the network
 * manager's message each frame and a slowly rotating preview world built from a level seed. Label
 * picks its font and colour from a Style, and SetText re-measures the text so that layout follows
 * it.
 */
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    /// <summary>
    /// Base class for UI elements that display text
    /// </summary>
    public class Label : UIObject
    {
        public int textOffset;
        public enum Style { header, body, big, HUD, Log, Chat };

        public Label(Vector2 pos, HAlign hAlign, VAlign vAlign, string text)
            : base(pos, Vector2.Zero, hAlign, vAlign, false, ContentType.Text, text)
        {
            // textOffset has no initializer, so it is 0 here and the measured text alone gives the
            // size.
            size = this.font.MeasureString(text);
            size.Y += textOffset;
        }

        public Label(Vector2 pos, HAlign hAlign, VAlign vAlign, string text, Style style)
            : base(pos, Vector2.Zero, hAlign, vAlign, false, ContentType.Text, text)
        {
            // Style.header has no case and keeps the base constructor's font and colour; Style.big
            // and Style.Chat change only the font.
            switch (style)
            {
                case Style.body:
                    this.color = bodyFontColor;
                    this.font = LSystemGame.instance.fontHUD;
                    break;

                case Style.big:
                    this.font = LSystemGame.instance.fontBig;
                    break;

                case Style.HUD:
                    this.color = UIObject.HUDFontColor;
                    this.font = LSystemGame.instance.fontHUD;
                    break;

                case Style.Log:
                    this.color = LogFontColor;
                    this.font = LSystemGame.instance.fontHUD;
                    break;

                case Style.Chat:
                    this.font = LSystemGame.instance.fontHUD;
                    break;
            }

            // Measured after the switch so that the chosen font determines the size.
            size = this.font.MeasureString(text);
            size.Y += textOffset;
        }

        public void SetText(string text)
        {
            this.param = text;
            this.size = this.font.MeasureString(param);
            size.Y += textOffset;
        }
    }

    public class NetworkStatus : Label
    {
        public NetworkStatus Instance;

        public NetworkStatus()
            : base(Vector2.Zero, HAlign.Center, VAlign.Center, "")
        { }

        public override void Update(float deltaT)
        {
            SetText(NetworkManager.Instance.NetworkMessage);
        }
    }

    public class LevelPreview
    {
        private const float ROTATION_RATE = 0.075f; // rads/s

        public LSystemWorld lsystem;
        public float rotationAngle = 0;

        public void SetSeed(int seed)
        {
            LSystemParameters p = new LSystemParameters();
            p.seed = seed;
            // Each call builds a new world from fresh parameters with only the seed set, copies it
            // into the game's buffers and refreshes the camera.
            lsystem = new LSystemWorld(p, false, false, true, true);
            LSystemGame.instance.copyToBuffers(lsystem);
            LSystemGame.instance.updateCamera();
        }

        public void Update(float deltaT)
        {
            // Advances by the game's deltaT and wraps at 2π. At 0.075 rad/s, a full turn takes
            // about 84 seconds.
            this.rotationAngle = (this.rotationAngle + LSystemGame.instance.deltaT * ROTATION_RATE) % MathHelper.TwoPi;
        }
    }
}
