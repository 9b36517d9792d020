/*
 * Plain data record holding a score, a position and two build counts.
 */
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public struct Choice
    {
        public float score;
        public Vector3 pos;
        public int toBuild;
        public int numToBuild;
    }
}
