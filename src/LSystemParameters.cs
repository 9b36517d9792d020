namespace LSystemSpace
{
    /// <summary>
    /// The parameters that an L-system level is grown from; the defaults give the levels of the game.
    /// </summary>
    public class LSystemParameters
    {
        /// <summary>
        /// Every random draw in LSystemWorld comes from a Random seeded with this, so equal
        /// parameters always rebuild the same level.
        /// </summary>
        public int seed;
        public int numRules = 29;
        public int maxVertices = 2000;
        public int ruleSetsPerRule = 4;
        public float ruleSpread = 6f;
        public float lengthMean = 51f;
        public float lengthSpread = 10f;
        public float rotationMean = 1.02f;
        public float thickness = 1.5f;
        public float textureStretchX = 1f;
        public float textureStretchY = 50f;
        public bool quirksMode = true;
    }
}
