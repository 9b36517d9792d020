/*
 * A level-browser button that shows a rendered preview of the level generated from its seed.
 * LoadTexture builds a preview world from the seed, draws its line model into the render target at
 * renderTargetIndex and keeps the resulting texture. Draw stretches that texture over the centred
 * inner element added in the constructor, so LoadTexture is expected to run before Draw, and
 * hasLoadedTexture records whether it has. Selection goes through LevelBrowser.Instance: a click
 * calls SetSelectedSeed, and OnMouseOver shows the selected image while this seed matches
 * selectedSeed.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class LevelThumbnail : Button
    {
        const string REGULAR_BUTTON_TEX = "thumbnailbox";
        const string MOUSE_OVER_TEX = "thumbnailboxmouseover";
        const string PRESSED_TEX = "thumbnailbox";
        const string SELECTED_TEX = "thumbnailboxselected";

        Texture2D texture;
        public bool hasLoadedTexture = false;
        public int seed;
        public bool selected;
        public int renderTargetIndex;

        public LevelThumbnail(Vector2 pos, Vector2 buttonSize, Vector2 thumbSize, HAlign hAlign, VAlign vAlign, int seed, int renderTargetIndex)
            : base(pos, buttonSize, hAlign, vAlign, UIID.ID.None, REGULAR_BUTTON_TEX, MOUSE_OVER_TEX, PRESSED_TEX)
        {
            this.seed = seed;
            this.renderTargetIndex = renderTargetIndex;

            // This inner element only supplies the thumbnail rectangle: Draw reads its topLeft and
            // scaledSize as the destination, centred within the button.
            InnerElements.Add(new UIObject(Vector2.Zero, thumbSize, HAlign.Center, VAlign.Center, false, ContentType.Structural, ""));
        }

        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            // All three images are reassigned on every pass, so a thumbnail that stops being
            // selected reverts to the normal images.
            if (seed == LevelBrowser.Instance.selectedSeed) {
                mouseOverImageID = SELECTED_TEX;
                regularImageID = SELECTED_TEX;
                clickImageID = SELECTED_TEX;
            }
            else 
            {
                mouseOverImageID = MOUSE_OVER_TEX;
                regularImageID = REGULAR_BUTTON_TEX;
                clickImageID = PRESSED_TEX;
            }

            base.OnMouseOver(mouseState, lastMouseState, isMouseOver);
        }

        public override void Draw(SpriteBatch sb, Vector2 origin, Vector2 containerSize, float scale, float cumulativeOpacity)
        {
            base.Draw(sb, origin, containerSize, scale, cumulativeOpacity);

            UIObject inner = InnerElements[0];

            // This is drawn after the base button so the preview sits on top of the frame. The
            // float position and size are truncated to whole pixels.
            sb.Draw(texture, new Rectangle((int)inner.topLeft.X, (int)inner.topLeft.Y, (int)inner.scaledSize.X, (int)inner.scaledSize.Y), Color.White);
        }

        public override void DoAction()
        {
            LevelBrowser.Instance.SetSelectedSeed(seed);
        }

        public void LoadTexture()
        {
            LSystemParameters parameters = new LSystemParameters();
            parameters.seed = seed;
            LSystemWorld previewWorld = new LSystemWorld(parameters, false, false, true, false);

            // The camera sits on the -Z side of the world's centre of mass at 1.75 times its
            // largest distance from the centre, looking at that centre. For example, a maximum
            // distance of 100 puts the camera 175 units back.
            Matrix view = Matrix.CreateLookAt(previewWorld.getCenterOfMass() - new Vector3(0.0f, 0.0f, previewWorld.getMaxDistanceFromCenter() * 1.75f), previewWorld.getCenterOfMass(), Vector3.Up);
            LSystemGame.instance.GraphicsDevice.SetRenderTarget(0, LSystemGame.instance.thumbnailTargets[renderTargetIndex]);
            LSystemGame.instance.GraphicsDevice.Clear(Color.Black);
            LSystemGame.instance.drawLineModel(view, LSystemGame.instance.thumbnailProjection, previewWorld, true);
            // Binding null to index 0 returns drawing to the back buffer before GetTexture reads
            // the target.
            LSystemGame.instance.GraphicsDevice.SetRenderTarget(0, null);

            texture = LSystemGame.instance.thumbnailTargets[renderTargetIndex].GetTexture();
            hasLoadedTexture = true;
        }
    }
}
