/*
 * A horizontal slider that maps the mouse position to a value from 0 to 1 and writes it into one
 * of four settings chosen by ID. It owns two inner images, the bar at index 0 and the handle at
 * index 1. Init reads the current setting into value and places the handle. While dragging,
 * OnMouseOver updates value, moves the handle and calls DoAction every frame, so changes apply
 * live. Init and DoAction use inverse formulas, so a setting survives a round trip through the
 * slider.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    public class Slider : UIObject
    {
        const float HANDLE_WIDTH = 13.0f;
        const float HANDLE_HEIGHT = 50.0f;
        const string SLIDE_TEXTURE = "sliderbar";
        const string HANDLE_TEXTURE = "sliderhandle";
        const string SLIDE_TEXTURE_MOUSEOVER = "sliderbarmouseover";
        const string HANDLE_TEXTURE_MOUSEOVER = "sliderhandlemouseover";

        /// <summary>
        /// For IDs that Init does not handle, value stays at this default of 0.5, the middle.
        /// </summary>
        public float value = 0.5f;
        public bool clicked = false;

        public UIID.ID ID;

        public Slider(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign, UIID.ID ID)
            : base(pos, size, hAlign, vAlign, true, ContentType.Structural, "") {
            this.ID = ID;

            // The bar is narrower than the slider by one handle width. The handle centre then
            // moves at most (size.X-13)/2 from the middle, so its edges never pass the slider's
            // edges.
            InnerElements.Add(new UIObject(Vector2.Zero, size - new Vector2(HANDLE_WIDTH, 0.0f), HAlign.Center, VAlign.Center, false, ContentType.Image, SLIDE_TEXTURE));
            InnerElements.Add(new UIObject(Vector2.Zero, new Vector2(HANDLE_WIDTH, HANDLE_HEIGHT), HAlign.Center, VAlign.Center, false, ContentType.Image, HANDLE_TEXTURE));

            Init();
        }

        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            if (isMouseOver) {
                // A drag starts only on the press edge while over the slider, so pressing
                // elsewhere and sliding onto it does nothing.
                if (mouseState.LeftButton == ButtonState.Pressed && lastMouseState.LeftButton == ButtonState.Released) {
                    clicked = true;
                }

                InnerElements[0].param = SLIDE_TEXTURE_MOUSEOVER;
                InnerElements[1].param = HANDLE_TEXTURE_MOUSEOVER;
            }
            else if (!clicked) {
                InnerElements[0].param = SLIDE_TEXTURE;
                InnerElements[1].param = HANDLE_TEXTURE;
            }

            // A release anywhere ends the drag, which is why this check sits outside the
            // isMouseOver test.
            if (mouseState.LeftButton == ButtonState.Released && lastMouseState.LeftButton == ButtonState.Pressed)
            {
                clicked = false;
            }

            if (clicked) {
                // The value is the clamped fraction of the bar's on-screen width. For example,
                // with topLeft.X 100 and scaledSize.X 200, a mouse at 150 gives 0.25, and any
                // mouse left of 100 gives 0.
                value = Math.Min(1.0f, Math.Max(0.0f, (mouseState.X - InnerElements[0].topLeft.X) / InnerElements[0].scaledSize.X));
                // The handle is offset from the bar's centre, so 0.5 sits in the middle. A value
                // of 0.25 on a bar with size.X 200 gives -50.
                InnerElements[1].pos.X = (value - 0.5f) * InnerElements[0].size.X;

                param = SLIDE_TEXTURE_MOUSEOVER;
                InnerElements[1].param = HANDLE_TEXTURE_MOUSEOVER;
                DoAction();
            }
        }

        public override void Init()
        {
            switch (ID) {
                case UIID.ID.GammaSlider:
                    // This inverts DoAction's gamma formula: gamma 1.0 gives value 0.5, and the
                    // slider's range 0–1 covers gamma 1.5 down to 0.5.
                    value = 1.0f - (Settings.Instance.GAMMA_CORRECTION - 0.5f);
                    break;
                case UIID.ID.MouseSensitivitySlider:
                    // This inverts 2^(2v-1): sensitivity 1 gives 0.5, 2 gives 1 and 0.5 gives 0.
                    // Outside 0.5–2 the value falls outside 0–1.
                    value = (float)Math.Log(Settings.Instance.MOUSE_SENSITIVITY, 2.0) / 2.0f + 0.5f;
                    break;
                case UIID.ID.SoundSlider:
                    value = Settings.Instance.SOUND_VOLUME;
                    break;
                case UIID.ID.MusicSlider:
                    value = Settings.Instance.MUSIC_VOLUME;
                    break;
            }

            // The same formula as during a drag, so the handle matches the loaded value.
            InnerElements[1].pos.X = (value - 0.5f) * InnerElements[0].size.X;

            base.Init(); //Call the base init function.
        }

        public void DoAction()
        {
            switch (ID) {
                case UIID.ID.GammaSlider:
                    Settings.Instance.GAMMA_CORRECTION = 1.0f - value + 0.5f;
                    Renderer.Instance.SetGammaRamp(Settings.Instance.GAMMA_CORRECTION);
                    break;
                case UIID.ID.MouseSensitivitySlider:
                    // The slider is exponential, so equal steps multiply sensitivity: 0, 0.5 and 1
                    // give 0.5, 1 and 2.
                    Settings.Instance.MOUSE_SENSITIVITY = (float)Math.Pow(2.0, value * 2.0f - 1.0f);
                    break;
                case UIID.ID.SoundSlider:
                    Settings.Instance.SOUND_VOLUME = value;
                    SoundManager.Instance.UpdateVolumes();
                    break;
                case UIID.ID.MusicSlider:
                    Settings.Instance.MUSIC_VOLUME = value;
                    SoundManager.Instance.UpdateVolumes();
                    break;
            }
        }
    }
}
