/*
 * Top-left HUD panel on the "hotbar" image that shows the local player's energy and income; each
 * Update rewrites the two value labels from game state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class InfoBar : UIObject
    {
        public Label energyLabel;
        public Label incomeLabel;

        public InfoBar()
            : base(Vector2.Zero, new Vector2(232, 121), HAlign.Left, VAlign.Top, false, ContentType.Image, "hotbar")
        {
            // Update reaches the value labels by index, so slot 2 must stay energy and slot 3
            // income; negative X offsets inset the right-aligned values.
            InnerElements = new List<UIObject>
                            {
                                
                                new Label(new Vector2(20, 10), HAlign.Left, VAlign.Top, "Energy:", Label.Style.HUD),
                                new Label(new Vector2(20, 60), HAlign.Left, VAlign.Top, "Income:", Label.Style.HUD),
                                new Label(new Vector2(-30, 15), HAlign.Right, VAlign.Top, "0", Label.Style.HUD),
                                new Label(new Vector2(-30, 65), HAlign.Right, VAlign.Top, "0", Label.Style.HUD)
                            };
        }

        /// <summary>
        /// Runs every frame. Casting energy to int truncates, so 12.9 shows as "12". Income is the
        /// player's energy node count capped at maxIncome, so 7 nodes with a cap of 5 shows "5".
        /// </summary>
        public override void Update(float deltaT)
        {
            ((Label)InnerElements[2]).SetText(((int)(LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].energy)).ToString());
            ((Label)InnerElements[3]).SetText(Math.Min(LSystemGame.instance.maxIncome, LSystemGame.instance.players[LSystemGame.instance.userPlayerIndex].entities[Entity.ENERGY_NODE].Count).ToString());
        }
    }
}
