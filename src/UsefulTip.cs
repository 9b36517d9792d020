/*
 * A darkened box that shows one randomly chosen gameplay tip. Each constructor stores itself in
 * the static instance field, so that field refers to the most recently constructed tip box.
 * ShowTip picks a tip with the object's own Random, puts it in the single inner Label and resizes
 * the box to the label plus padding. Until ShowTip runs, the box keeps the zero size it was built
 * with.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    class UsefulTip : UIObject
    {
        public static UsefulTip instance;

        /// <summary>
        /// r.Next(tips.Length) returns 0 to Length-1, so every tip can be chosen and the index
        /// never goes out of range.
        /// </summary>
        Random r = new Random();
        /// <summary>
        /// Line breaks are embedded with a five-space indent on continuation lines, so each tip
        /// keeps a fixed multi-line layout under its "Tip:" prefix.
        /// </summary>
        string[] tips = new string[] {"Tip: It's sometimes possible to split up enemy Turrets so that\n     each one is targeting a different structure, rendering them\n     ineffective.",
                                      "Tip: If you have a lot of Energy Nodes bunched together, try\n     to build something in between you and the enemy so that\n     a Missile Launcher can't target your Energy Nodes from\n     a safe position.",
                                      "Tip: Defenders are cheap and strong. They can be useful for\n     drawing enemy fire away from weaker structures.",
                                      "Tip: Defenders can be used offensively if you are careful not\n     to build within an enemy Defender's range.",
                                      "Tip: If your Turrets attack from the right angle, you can\n     sometimes destroy structures that would otherwise be\n     protected by Black Holes.",
                                      "Tip: Your energy income will never exceed 12, even if you have\n     more than 12 Energy Nodes.",
                                      "Tip: You don't have to build all of your energy nodes in one\n     place. On very large maps, it can actually be better to\n     spread them around the level.",
                                      "Tip: Missile launchers won't activate if they are being hit by\n     even a single Turret. Try to build them somewhere safe.",
                                      "Tip: It takes at least 2 turrets to destroy a structure. A\n     single turret will stop a newly-built defender or missile\n     launcher from activating.",
                                      "Tip: You can tap the space bar while moving to get a speed boost.",
                                      "Tip: Don't forget to use the right mouse button to zoom out\n     when you want to get a better idea of what's happening.",
                                      "Tip: Turrets always target the closest enemy structure.\n",
                                      "Tip: Missile launchers target the enemy structure that\n     was closest at the time that they were created."};

        public UsefulTip(Vector2 pos, HAlign hAlign, VAlign vAlign) : base(pos, Vector2.Zero, hAlign, vAlign, false, ContentType.Image, "squaredarkener") {
            // A later construction replaces the earlier one here.
            instance = this;
            // ShowTip casts InnerElements[0] to Label, so this label must remain the first inner
            // element.
            InnerElements.Add(new Label(Vector2.Zero, HAlign.Center, VAlign.Center, "", Label.Style.body));
        }

        public void ShowTip() {
            ((Label)InnerElements[0]).SetText(tips[r.Next(tips.Length)]);
            // The size uses the label's size as it stands after SetText, plus 60 in each
            // dimension, which is 30 per side for the centred label. A 400×90 label gives a
            // 460×150 box.
            size = InnerElements[0].size + new Vector2(60.0f, 60.0f);
        }
    }
}
