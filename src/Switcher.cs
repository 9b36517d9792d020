/*
 * A cycling option picker for settings menus. A left button, a right button and a centred label
 * show one entry of an options list, and each step writes the chosen index back into the global
 * Settings singleton. The constructor may replace the options in demo builds, adds the three inner
 * elements in a fixed order, then calls Init, which turns the current setting into selectedIndex.
 * Increment and Decrement wrap the index, refresh the label and call DoAction, which maps the
 * index back onto the setting chosen by ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
  public class Switcher : UIObject
  {
    private const string LEFT_BUTTON_TEX = "switcherleft";
    private const string LEFT_BUTTON_MOUSEOVER_TEX = "switcherleftmouseover";
    private const string LEFT_BUTTON_PRESSED_TEX = "switcherleftpressed";

    private const string RIGHT_BUTTON_TEX = "switcherright";
    private const string RIGHT_BUTTON_MOUSEOVER_TEX = "switcherrightmouseover";
    private const string RIGHT_BUTTON_PRESSED_TEX = "switcherrightpressed";

    public UIID.ID ID;
    public List<string> options;
    public int selectedIndex;

    /// <summary>
    /// Used only by ResolutionSwitcher, where entry i holds the width and height behind options[i],
    /// so DoAction can read numbers instead of parsing text.
    /// </summary>
    private List<Vector2> resolutions;

    public Switcher(Vector2 pos, Vector2 size, HAlign hAlign, VAlign vAlign, UIID.ID ID, List<string> options)
      : base(pos, size, hAlign, vAlign, true, ContentType.Structural, "")
    {

      this.options = options;
      this.ID = ID;
      // The stored difficulty is held to one of the two offered entries before Init uses it as an
      // index into the shortened list.
      if (LSystemGame.instance.isDemo)
      {
        if (ID == UIID.ID.DifficultySwitcher)
        {
          this.options = new List<string>() { "Very Easy", "Easy"};
          if (Settings.Instance.DIFFICULTY != HeuristicAIplayer.Difficulty.VeryEasy
            && Settings.Instance.DIFFICULTY != HeuristicAIplayer.Difficulty.Easy)
          {
            Settings.Instance.DIFFICULTY = HeuristicAIplayer.Difficulty.VeryEasy;
          }
        }
        else if (ID == UIID.ID.SkirmishLevelSwitcher)
        {
          this.options = new List<string>() { "Demo Level"};
        }
      }
      // The order matters: Init, Increment and Decrement cast InnerElements[0] and [1] to Button
      // and [2] to Label. Both buttons are squares whose side is the switcher's height.
      InnerElements.Add(new Button(Vector2.Zero, new Vector2(size.Y, size.Y), HAlign.Left, VAlign.Top,
        UIID.ID.SwitcherLeft, LEFT_BUTTON_TEX, LEFT_BUTTON_MOUSEOVER_TEX, LEFT_BUTTON_PRESSED_TEX));
      InnerElements.Add(new Button(Vector2.Zero, new Vector2(size.Y, size.Y), HAlign.Right, VAlign.Top,
        UIID.ID.SwitcherRight, RIGHT_BUTTON_TEX, RIGHT_BUTTON_MOUSEOVER_TEX, RIGHT_BUTTON_PRESSED_TEX));
      InnerElements.Add(new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "", Label.Style.body));

      // Init must run after the three elements exist, because it sets the label text and the
      // button states.
      Init();

      
      foreach (UIObject innerElement in InnerElements)
      {
        innerElement.parent = this;
      }
    }

    public void Increment()
    {
      // Wraps forward, so with 3 options index 2 goes to 0. The options list must be non-empty.
      selectedIndex = (selectedIndex + 1) % options.Count;
      ((Label)InnerElements[2]).SetText(options[selectedIndex]);
      DoAction();
    }

    public void Decrement()
    {
      // Count is added before subtracting because C# % keeps the sign. With 3 options, index 0
      // gives (0+3-1)%3 = 2, not -1.
      selectedIndex = (selectedIndex + options.Count - 1) % options.Count;
      ((Label)InnerElements[2]).SetText(options[selectedIndex]);
      DoAction();
    }

    /// <summary>
    /// Resets to 0 first, so any ID without a case below shows its first option. The cases turn the
    /// stored setting into a position in options.
    /// </summary>
    public override void Init()
    {
      selectedIndex = 0;
      switch (ID)
      {

        case UIID.ID.ResolutionSwitcher:
          {
            options = new List<string>();
            resolutions = new List<Vector2>();
            Vector2 currentResolution = new Vector2(Settings.Instance.SCREEN_WIDTH, Settings.Instance.SCREEN_HEIGHT);
            int index = 0;
            // Display modes that share a width and height, for example different formats, appear
            // once. Index counts only the added entries, so if the current size is the third
            // distinct one, selectedIndex becomes 2.
            foreach (DisplayMode mode in GraphicsAdapter.DefaultAdapter.SupportedDisplayModes)
            {
              Vector2 modeVector = new Vector2(mode.Width, mode.Height);
              if (!resolutions.Contains(modeVector))
              {
                resolutions.Add(modeVector);
                options.Add(mode.Width + "x" + mode.Height);
                if (currentResolution.Equals(modeVector)) selectedIndex = index;
                index++;
              }
            }
            // If the adapter lists no modes, the current size becomes the only entry. This keeps
            // options non-empty for the indexing below.
            if (options.Count == 0)
            {
              resolutions.Add(currentResolution);
              options.Add(Settings.Instance.SCREEN_WIDTH + "x" + Settings.Instance.SCREEN_HEIGHT);
            }
          }
          break;

        case UIID.ID.RefractionSwitcher:
          // For on/off switchers, index 0 means enabled and 1 means disabled. CameraSwitcher is
          // the reverse, with 1 meaning free camera. DoAction uses the same convention.
          if (!Settings.Instance.REFRACTION_ENABLED) selectedIndex = 1;
          break;
        case UIID.ID.GammaSlider:
          break;

        case UIID.ID.PostProcessSwitcher:
          if (!Settings.Instance.POST_PROCESS_ENABLED) selectedIndex = 1;
          break;

        case UIID.ID.SoftParticleSwitcher:
          if (!Settings.Instance.SOFT_PARTICLES_ENABLED) selectedIndex = 1;
          break;

        case UIID.ID.VSyncSwitcher:
          if (!Settings.Instance.V_SYNC) selectedIndex = 1;
          break;

        case UIID.ID.FullScreenSwitcher:
          if (!Settings.Instance.FULL_SCREEN) selectedIndex = 1;
          break;

        case UIID.ID.DifficultySwitcher:
          // Enum-valued settings are cast straight to an index, so the enum's numeric values must
          // line up with the positions in options.
          selectedIndex = (int)Settings.Instance.DIFFICULTY;
          break;

        case UIID.ID.CameraSwitcher:
          if (Settings.Instance.FREE_CAMERA) selectedIndex = 1;
          break;

        case UIID.ID.SkirmishLevelSwitcher:
          if (!Settings.Instance.RANDOM_LEVEL) selectedIndex = 1;
          // Demo builds offer only one level, so index 0 is forced whatever RANDOM_LEVEL holds.
          if (LSystemGame.instance.isDemo) selectedIndex = 0;
          break;

        case UIID.ID.ProtocolSwitcher:
          selectedIndex = (int)Settings.Instance.MULTIPLAYER_PROTOCOL;
          break;

        case UIID.ID.MultiplayerLevelSwitcher:
          selectedIndex = (int)Settings.Instance.MULTIPLAYER_LEVEL;
          break;


        case UIID.ID.ColourBlindSwitcher:
          if (!Settings.Instance.COLOUR_BLIND_MODE) selectedIndex = 1;
          break;
      }
      ((Label)InnerElements[2]).SetText(options[selectedIndex]);

      // With fewer than two entries there is nothing to switch to, so both arrows are disabled.
      // They are re-enabled when Init runs again with more options.
      if (options.Count < 2)
      {
        ((Button)InnerElements[0]).disabled = true;
        ((Button)InnerElements[1]).disabled = true;
      }
      else
      {
        ((Button)InnerElements[0]).disabled = false;
        ((Button)InnerElements[1]).disabled = false;
      }


      base.Init();
    }

    public void DoAction()
    {
      switch (ID)
      {
        case UIID.ID.PostProcessSwitcher:
          Settings.Instance.POST_PROCESS_ENABLED = selectedIndex == 0;
          break;

        case UIID.ID.RefractionSwitcher:
          Settings.Instance.REFRACTION_ENABLED = selectedIndex == 0;
          break;
        case UIID.ID.GammaSlider:
          break;

        case UIID.ID.SoftParticleSwitcher:
          Settings.Instance.SOFT_PARTICLES_ENABLED = selectedIndex == 0;
          break;

        case UIID.ID.VSyncSwitcher:
          Settings.Instance.V_SYNC = selectedIndex == 0;
          // V-sync is pushed to the graphics manager at once. The refresh flag, like those for
          // full screen and resolution, asks the game to reapply display settings.
          LSystemGame.instance.graphics.SynchronizeWithVerticalRetrace = Settings.Instance.V_SYNC;
          LSystemGame.instance.needsDisplayRefresh = true;
          break;

        case UIID.ID.FullScreenSwitcher:
          Settings.Instance.FULL_SCREEN = selectedIndex == 0;
          LSystemGame.instance.needsDisplayRefresh = true;
          break;

        case UIID.ID.ResolutionSwitcher:
          // The selected index reads the parallel resolutions list that Init built, so the two
          // lists must stay the same length.
          Settings.Instance.SCREEN_WIDTH = (int)resolutions[selectedIndex].X;
          Settings.Instance.SCREEN_HEIGHT = (int)resolutions[selectedIndex].Y;
          LSystemGame.instance.needsDisplayRefresh = true;
          break;

        case UIID.ID.DifficultySwitcher:
          Settings.Instance.DIFFICULTY = (HeuristicAIplayer.Difficulty)selectedIndex;
          break;

        case UIID.ID.CameraSwitcher:
          Settings.Instance.FREE_CAMERA = selectedIndex == 1;
          break;

        case UIID.ID.SkirmishLevelSwitcher:
          Settings.Instance.RANDOM_LEVEL = selectedIndex == 0;
          break;

        case UIID.ID.ProtocolSwitcher:
          Settings.Instance.MULTIPLAYER_PROTOCOL = (Settings.MultiplayerProtocol)selectedIndex;
          break;

        case UIID.ID.MultiplayerLevelSwitcher:
          Settings.Instance.MULTIPLAYER_LEVEL = (NetCommon.MultiplayerLevel)selectedIndex;
          break;

        case UIID.ID.ColourBlindSwitcher:
          Settings.Instance.COLOUR_BLIND_MODE = selectedIndex == 0;
          if (Settings.Instance.COLOUR_BLIND_MODE)
          {
            // Recolouring happens only when at least two players exist. The user's player gets the
            // first colour and the other of indices 0 and 1 gets the second; for example,
            // userPlayerIndex 1 gives the opponent index (1+1)%2 = 0.
            if (LSystemGame.instance.players.Count >= 2)
            {
              LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].SetColor(LSystemGame.instance.player1ColorB);
              LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].SetColor(LSystemGame.instance.player2ColorB);
            }
          }
          else
          {
            if (LSystemGame.instance.players.Count >= 2)
            {
              LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].SetColor(LSystemGame.instance.player1Color);
              LSystemGame.instance.players[(LSystemGame.instance.userPlayerIndex + 1) % 2].SetColor(LSystemGame.instance.player2Color);
            }
          }
          break;
      }
    }

  }
}
