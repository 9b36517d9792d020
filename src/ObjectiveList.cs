/*
 * UI container with no image or size, anchored top-left at offset (0, 136); its static instance
 * field starts null.
 */
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public class ObjectiveList : UIObject
    {
        public static ObjectiveList instance = null;
        private const int ENTRY_HEIGHT = 40;

        public ObjectiveList()
            : base(new Vector2(0, 136), Vector2.Zero, HAlign.Left, VAlign.Top, false, ContentType.Structural, "")
        {

        }
    }
}
