/*
 * Shows a pre-game countdown label and implements a level picker that pages through integer level
 * seeds four at a time. LevelBrowser keeps a seed list for the current mode, a window start index,
 * and a list of LevelThumbnail children that each hold one of four render-target slots. In Random
 * mode the list grows on demand from its own Random; the Saved and Recent modes point at
 * SavedLevels lists. Init or InitMode builds the first window. Mouse-wheel input and Scroll shift
 * that window, and UpdateThumbnailsAndButtons recycles thumbnails, frees and claims slots,
 * repositions them and enables or disables the up and down buttons.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class CountdownTimer : Label
    {
        /// <summary>
        /// The placeholder text only fixes the initial measured size until the first Update
        /// replaces it.
        /// </summary>
        public CountdownTimer(Vector2 pos, HAlign hAlign, VAlign vAlign)
            : base(pos, hAlign, vAlign, "Game starts in    seconds", Label.Style.big)
        { }

        /// <summary>
        /// Recomputes the text every frame from the game's elapsed level time. At totalLevelTime
        /// 3.7 the cast truncates to 3, so the label reads 10 - 3 = 7 seconds.
        /// </summary>
        public override void Update(float deltaT)
        {
            // The waiting message replaces the countdown only when multiplayer mode is on and the
            // network manager also reports lagging, so single-player always shows the countdown.
            if (!LSystemGame.instance.multiplayerMode || !NetworkManager.Instance.lagging)
                SetText("Game starts in " + (10 - (int)LSystemGame.instance.totalLevelTime) + " seconds");
            else
                SetText("Waiting for player...");
            base.Update(deltaT);
        }
    }

    public class LevelBrowser : UIObject
    {
        public enum Mode { Random, Favorites, RecentlyPlayed }

        public const int THUMBNAIL_WIDTH = 240;
        public const int THUMBNAIL_HEIGHT = 180;
        /// <summary>
        /// Size of the visible window. It also bounds the render-target slots that
        /// ClaimFreeRenderTargetIndex hands out, and it is the scroll distance at which every
        /// thumbnail is rebuilt instead of recycled.
        /// </summary>
        public const int NUM_THUMBNAILS = 4;

        Button upButton;
        Button downButton;

        /// <summary>
        /// Set by the constructor, so it refers to the most recently constructed browser.
        /// </summary>
        public static LevelBrowser Instance;
        /// <summary>
        /// Seeds for the current mode. In Saved and Recent modes this is the SavedLevels list
        /// object itself, not a copy; in Random mode it only ever grows.
        /// </summary>
        public List<int> levelList;
        public LevelPreview levelPreview;
        public Mode mode;
        public int selectedSeed = 0;

        public Random r = new Random();

        /// <summary>
        /// Index into levelList of the top visible thumbnail.
        /// </summary>
        int browseIndex = 0;
        /// <summary>
        /// Visible LevelThumbnail objects in top-to-bottom order; the same list object is handed to
        /// scrollablePane's constructor.
        /// </summary>
        List<UIObject> thumbnails = new List<UIObject>();
        UIObject scrollablePane;
        /// <summary>
        /// Slot numbers 0 to 3 currently held by thumbnails. A slot is released when its thumbnail
        /// is dropped, and the whole set is cleared on a full rebuild or a mode change.
        /// </summary>
        public List<int> takenRenderTargets = new List<int>();

        /// <summary>
        /// Unconsumed mouse-wheel movement in raw wheel units, carried between calls so that
        /// partial notches add up.
        /// </summary>
        int amountScrolled;

        public LevelBrowser()
            : base(Vector2.Zero, Vector2.Zero, HAlign.Fill, VAlign.Fill, true, ContentType.Structural, "")
        { 
            Instance = this;

            levelPreview = new LevelPreview();

            InnerElements.Add(new UIObject(Vector2.Zero, new Vector2(900, 80), HAlign.Left, VAlign.Top, false, ContentType.Image, "browsertitlebox", new List<UIObject> {
                new Label(new Vector2(60, 0), HAlign.Left, VAlign.Bottom, "Select a Level", Label.Style.big)
            }));
            InnerElements.Add(new UIObject(new Vector2(0, 80), new Vector2(0,50), HAlign.Fill, VAlign.Top, false, ContentType.Structural, "", new List<UIObject>{
                new LevelBrowserTab(new Vector2(0,0), new Vector2(200, 0), HAlign.Left, VAlign.Fill, "Random", Mode.Random),
                new LevelBrowserTab(new Vector2(200,0), new Vector2(200,0), HAlign.Left, VAlign.Fill, "Saved", Mode.Favorites),
                new LevelBrowserTab(new Vector2(400,0), new Vector2(200,0), HAlign.Left, VAlign.Fill, "Recent", Mode.RecentlyPlayed)
            }));

            downButton = new Button(new Vector2(0, -5), new Vector2(50,50), HAlign.Center, VAlign.Bottom, UIID.ID.CustomDownButton, "switcherdown", "switcherdownmouseover", "switcherdownpressed");
            upButton = new Button(new Vector2(0, 5), new Vector2(50,50), HAlign.Center, VAlign.Top, UIID.ID.CustomUpButton, "switcherup", "switcherupmouseover", "switcheruppressed");
            // Built around the same thumbnails list object that UpdateThumbnailsAndButtons edits
            // in place.
            scrollablePane = new UIObject(Vector2.Zero, new Vector2(0, 840), HAlign.Fill, VAlign.Center, false, ContentType.Structural, "", thumbnails);

            InnerElements.Add(new UIObject(new Vector2(0, 130), new Vector2(620,0), HAlign.Left, VAlign.Fill, false, ContentType.Image, "browserbackground"));

            InnerElements.Add(new UIObject(Vector2.Zero, new Vector2(300, 950), HAlign.Left, VAlign.Center, false, ContentType.Structural, "hotbar", new List<UIObject>{
                scrollablePane,
                upButton,
                downButton
            }));

            // Right-hand panel, offset past the 300-wide hotbar. Its Play, Save and Back buttons
            // are centred at x offsets -450, -67 and 316, about 383 apart.
            InnerElements.Add(new UIObject(new Vector2(300, 0), new Vector2(0, 950), HAlign.Fill, VAlign.Center, false, ContentType.Structural, "", new List<UIObject>{
                new Button(new Vector2(-450, -30), new Vector2(250,65), HAlign.Center, VAlign.Center, UIID.ID.CustomPlayButton, "button","buttonmouseover","buttonpressed", 
                    new List<UIObject>{new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "Play")}),
                new Button(new Vector2(-67, -30), new Vector2(250,65), HAlign.Center, VAlign.Center, UIID.ID.CustomSaveButton, "button","buttonmouseover","buttonpressed", 
                    new List<UIObject>{new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "Save")}),
                new Button(new Vector2(316, -30), new Vector2(250,65), HAlign.Center, VAlign.Center, UIID.ID.CustomBackButton, "button","buttonmouseover","buttonpressed", 
                    new List<UIObject>{new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "Back")})
            }));
        }

        public override void OnMouseOver(Microsoft.Xna.Framework.Input.MouseState mouseState, Microsoft.Xna.Framework.Input.MouseState lastMouseState, bool isMouseOver)
        {
            // Wheel movement scrolls the list only while the cursor is inside the thumbnail pane's
            // scaled bounds, edges included.
            if (mouseState.X >= this.scrollablePane.topLeft.X && mouseState.X <= this.scrollablePane.topLeft.X + this.scrollablePane.scaledSize.X &&
                mouseState.Y >= this.scrollablePane.topLeft.Y && mouseState.Y <= this.scrollablePane.topLeft.Y + this.scrollablePane.scaledSize.Y)
            {
                // The wheel value falls when the wheel turns toward the user, so last minus
                // current is positive when scrolling down.
                this.amountScrolled += (lastMouseState.ScrollWheelValue - mouseState.ScrollWheelValue);
                // Each 120 units counts as one step and the remainder is kept: an accumulated 150
                // gives delta 1 and leaves 30. Integer division truncates toward zero, so -150
                // gives -1 and leaves -30.
                int delta = this.amountScrolled / 120;
                if (delta != 0)
                {
                    this.amountScrolled -= delta * 120;

                    // A step that would move the window start outside the list is dropped, and its
                    // units are already consumed.
                    if (this.browseIndex + delta >= 0 && this.browseIndex + delta < this.levelList.Count)
                        this.Scroll(delta);
                }
            }
        }

        /// <summary>
        /// Always starts in Random mode, whose first fill creates five seeds, so index 0 exists for
        /// the initial selection.
        /// </summary>
        public override void Init()
        {
            InitMode(Mode.Random);
            this.selectedSeed = this.levelList[0];
            this.levelPreview.SetSeed(selectedSeed);
        }

        /// <summary>
        /// Switching modes resets the window to the top and rebuilds every thumbnail. A new Random
        /// list discards any seeds generated before.
        /// </summary>
        public void InitMode(Mode mode)
        {
            this.mode = mode;
            this.browseIndex = 0;
            this.takenRenderTargets.Clear();
            if (mode == LevelBrowser.Mode.Random)
            {
                this.levelList = new List<int>();
            }
            else if (mode == LevelBrowser.Mode.Favorites)
            {
                this.levelList = SavedLevels.Instance.Saved;
            }
            else if (mode == LevelBrowser.Mode.RecentlyPlayed)
            {
                this.levelList = SavedLevels.Instance.RecentlyPlayed;
            }
            UpdateThumbnailsAndButtons(false, 0);
        }

        public void Scroll(int delta)
        {
            // Keeps the start at or above 0. Outside Random mode it is also capped at the last
            // seed, since that list cannot grow.
            this.browseIndex = Math.Max(0, this.browseIndex + delta);
            if (this.mode != Mode.Random)
                this.browseIndex = Math.Min(this.levelList.Count - 1, this.browseIndex);

            UpdateThumbnailsAndButtons(true, delta);
        }

        /// <summary>
        /// Brings the thumbnails in line with browseIndex. An initial fill, or a jump of four or
        /// more, clears everything and refills. A smaller scroll keeps the thumbnails still in
        /// view, drops those that left, and creates only those that entered; each new one claims a
        /// free slot.
        /// </summary>
        public void UpdateThumbnailsAndButtons(bool scroll, int delta)
        {
            // only do scrolling-specific stuff if we need to
            if (!scroll || Math.Abs(delta) >= NUM_THUMBNAILS) //filling up the levelbrowser window
            {
                thumbnails.Clear();
                this.takenRenderTargets.Clear();
            }
            else if (delta > 0) //scrolling down
            {
                // Scrolling down by delta moves the top delta thumbnails out of view, so each one
                // returns its slot before it is removed.
                for (int i = 0; i < delta; i++)
                {
                    if (thumbnails.Count > 0)
                    {
                        this.takenRenderTargets.Remove(((LevelThumbnail)thumbnails[0]).renderTargetIndex);
                        thumbnails.RemoveAt(0);
                    }
                }
            }
            else // scrolling up
            {
                for (int i = 0; i < -delta; i++)
                {
                    // Scrolling up by -delta moves the tail entries from position 4 + delta onward
                    // out of view. With delta -1, index 3 is removed once. The guard skips a
                    // removal when the list is already shorter than that.
                    if (thumbnails.Count > NUM_THUMBNAILS + delta)
                    {
                        this.takenRenderTargets.Remove(((LevelThumbnail)thumbnails[NUM_THUMBNAILS + delta]).renderTargetIndex);
                        thumbnails.RemoveAt(NUM_THUMBNAILS + delta);
                    }
                }
            }

            // add in new ones
            if (mode == Mode.Random)
            {
                // Keeps at least browseIndex + 5 seeds. For example, at browseIndex 1 with five
                // seeds, one seed is appended at index 5.
                if (browseIndex + NUM_THUMBNAILS >= levelList.Count)
                {
                    for (int i = levelList.Count; i <= browseIndex + NUM_THUMBNAILS; i++)
                    {
                        levelList.Add(this.r.Next());
                    }
                }
            }

            // set it to default if we're not scrolling or we're jumping too far
            if (!scroll || Math.Abs(delta) >= NUM_THUMBNAILS)
            {
                // Treating a full rebuild as a delta of 4 lets the add loop below fill the whole
                // window starting at browseIndex.
                delta = NUM_THUMBNAILS;
            }

            if (delta > 0)
            {
                for (int i = 0; i < delta; i++)
                {
                    // New bottom entries are the last delta positions of the window. With
                    // browseIndex 1 and delta 1, i = 0 picks levelList[1 + 4 - 1] = levelList[4];
                    // positions past the end of the list are skipped.
                    if (i + browseIndex + NUM_THUMBNAILS - delta < levelList.Count)
                    {
                        thumbnails.Add(new LevelThumbnail(Vector2.Zero, new Vector2(270, 210), 
                            new Vector2(LevelBrowser.THUMBNAIL_WIDTH, LevelBrowser.THUMBNAIL_HEIGHT), HAlign.Center, VAlign.Top,
                            levelList[i + browseIndex + NUM_THUMBNAILS - delta], this.ClaimFreeRenderTargetIndex()));
                    }
                }
            }
            else
            {
                for (int i = 0; i < -delta; i++)
                {
                    // Front inserts, kept in order, cover levelList[browseIndex] through
                    // levelList[browseIndex - delta - 1].
                    thumbnails.Insert(i, new LevelThumbnail(Vector2.Zero, new Vector2(270, 210), 
                        new Vector2(LevelBrowser.THUMBNAIL_WIDTH, LevelBrowser.THUMBNAIL_HEIGHT), HAlign.Center, VAlign.Top,
                        levelList[i + browseIndex], this.ClaimFreeRenderTargetIndex()));
                }
            }

            // Stacks the thumbnails 210 pixels apart, matching their 210 height, for each window
            // position that has a seed.
            for (int i = 0; i < LevelBrowser.NUM_THUMBNAILS; i++)
            {
                if (i + browseIndex < levelList.Count)
                {
                    thumbnails[i].pos = new Vector2(0, i * 210);
                    thumbnails[i].scaledSize = Vector2.Zero;
                }
            }

            if (browseIndex == 0)
            {
                this.upButton.disabled = true;
            }
            else
            {
                this.upButton.disabled = false;
            }

            // Random mode can always go further down because seeds are generated on demand. Other
            // modes allow it only while seeds remain below the window.
            if (mode == Mode.Random || levelList.Count > browseIndex + LevelBrowser.NUM_THUMBNAILS)
            {
                this.downButton.disabled = false;
            }
            else
            {
                this.downButton.disabled = true;
            }
        }

        public void FreeResources()
        {
            // Only drops references; in Saved or Recent mode the SavedLevels lists themselves are
            // left untouched.
            this.levelList = null;
            this.levelPreview.lsystem = null;
        }

        /// <summary>
        /// Hands out the lowest slot from 0 to 3 that is not yet taken, and marks it taken.
        /// </summary>
        public int ClaimFreeRenderTargetIndex()
        {
            for (int i = 0; i < LevelBrowser.NUM_THUMBNAILS; i++)
            {
                if (!takenRenderTargets.Contains(i))
                {
                    takenRenderTargets.Add(i);
                    return i;
                }
            }
            // When all four slots are taken, it returns 0 without recording it.
            return 0;
        }

        public void SetSelectedSeed(int seed)
        {
            this.selectedSeed = seed;
            this.levelPreview.SetSeed(seed);
        }

        /// <summary>
        /// Loads textures only for thumbnails that lack one, so repeated calls repeat no loading.
        /// Each entry is cast to LevelThumbnail, and the cast throws for any other type.
        /// </summary>
        public void ResolveThumbnails()
        {
            foreach (UIObject thumbnail in this.thumbnails)
            {
                if (!((LevelThumbnail)thumbnail).hasLoadedTexture)
                    ((LevelThumbnail)thumbnail).LoadTexture();
            }
        }
    }
}
