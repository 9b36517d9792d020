/*
 * Shows the buildable structures as icons on a ring and turns the pointer's direction from the
 * ring's centre into a selected index. The constructor lays out one icon per entityOrder entry,
 * then a name label and a cost label. OnMouseOver, reached through TestMouse, writes selected.
 * Each frame Update reads selected, shows or hides the menu from the game's UI mode, enlarges and
 * fades the icons and fills both labels.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace LSystemSpace
{
    /// <summary>
    /// The build menu: the buildable structures in a circle around the screen centre, picked by the
    /// direction of the pointer while the left button is held (UIMode.BuildMenu)
    /// </summary>
    public class RadialMenu : UIObject
    {
        const float RADIUS = 170, ICON_SIZE = 100, SELECTED_ICON_SIZE = 130, DEAD_ZONE = 40;

        public static RadialMenu Instance;

        // the Entity constant of each radial index, clockwise from the top
        public static int[] entityOrder = { Entity.ENERGY_NODE, Entity.TURRET, Entity.MISSILE_TURRET, Entity.DEFENDER, Entity.BLACK_HOLE };

        /// <summary>
        /// Read by radial index, not by Entity constant, so entry i locks the icon at
        /// entityOrder[i].
        /// </summary>
        public bool[] locked = new bool[Entity.ENTITY_BUILDABLE_MAX];
        /// <summary>
        /// -1 means no selection, and both labels are then empty.
        /// </summary>
        public int selected = -1;

        public RadialMenu()
            : base(Vector2.Zero, new Vector2(500, 500), HAlign.Center, VAlign.Center, true, ContentType.Structural, "")
        {
            Instance = this;
            hidden = true;

            for (int i = 0; i < entityOrder.Length; i++)
            {
                // Starts at -π/2, so index 0 sits straight above the centre (screen Y grows
                // downward), and later indices step 72° clockwise; i = 1 gives -18°, up and to the
                // right.
                double angle = i * MathHelper.TwoPi / entityOrder.Length - MathHelper.PiOver2;
                InnerElements.Add(new UIObject(new Vector2(RADIUS * (float)Math.Cos(angle), RADIUS * (float)Math.Sin(angle)), Vector2.Zero,
                    HAlign.Center, VAlign.Center, false, ContentType.Image, Entity.iconNames[entityOrder[i]]));
            }

            // The labels land at indices 5 and 6 only because entityOrder has five entries, and
            // Update addresses them by those fixed indices.
            InnerElements.Add(new Label(new Vector2(0, -20), HAlign.Center, VAlign.Center, "", Label.Style.HUD));
            InnerElements.Add(new Label(new Vector2(0, 20), HAlign.Center, VAlign.Center, "", Label.Style.HUD));
        }

        public override void Update(float deltaT)
        {
            hidden = LSystemGame.instance.uiMode != LSystemGame.UIMode.BuildMenu;

            if (hidden)
            {
                // TestMouse skips hidden elements, so without this reset the last hover would
                // still be selected when the menu reopens.
                selected = -1;
            }

            for (int i = 0; i < entityOrder.Length; i++)
            {
                float iconSize = i == selected ? SELECTED_ICON_SIZE : ICON_SIZE;
                InnerElements[i].size = new Vector2(iconSize, iconSize);
                InnerElements[i].opacity = locked[i] ? 0.25f : i == selected ? 1f : 0.6f;
            }

            ((Label)InnerElements[5]).SetText(selected < 0 ? "" : Entity.Names[entityOrder[selected]] + (locked[selected] ? " (locked)" : ""));
            ((Label)InnerElements[6]).SetText(selected < 0 ? "" : "Cost: " + Entity.costs[entityOrder[selected]]);
        }

        public override void OnMouseOver(MouseState mouseState, MouseState lastMouseState, bool isMouseOver)
        {
            Vector2 d = new Vector2(mouseState.X, mouseState.Y) - topLeft - scaledSize / 2;

            // The dead zone is scaled by scaledSize.X / size.X, the current UI scale, so it is 20
            // px at scale 0.5; a zero scaledSize before the first Draw also clears the selection.
            if (scaledSize.X == 0 || d.Length() < DEAD_ZONE * scaledSize.X / size.X)
            {
                selected = -1;
            }
            else
            {
                // Atan2 gives 0 to the right and -π/2 straight up, and adding 6.25 keeps the sum
                // positive. Up gives -1.25 + 6.25 = 5, so index 0; right gives 6.25, rounded to 6,
                // so index 1; left gives 8.75, rounded to 9, so index 4. This runs whenever the
                // menu is shown, with the pointer inside its square or not.
                selected = (int)Math.Round(Math.Atan2(d.Y, d.X) / MathHelper.TwoPi * entityOrder.Length + entityOrder.Length * 1.25) % entityOrder.Length;
            }
        }
    }
}
