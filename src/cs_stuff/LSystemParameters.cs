namespace LSystemSpace
{
    /// <summary>
    /// The parameters that an L-system level is grown from; the defaults give the levels of the game.
    /// </summary>
    public class LSystemParameters
    {
        public int seed;
        public int numRules = 20;
        public int maxVertices = 2000;
        public int ruleSetsPerRule = 3;
        public float ruleSpread = 3f;
        public float lengthMean = 30f;
        public float lengthSpread = 10f;
        public float rotationMean = 0.5f;
        public float thickness = 1f;
        public float textureStretchX = 1f;
        public float textureStretchY = 10f;
        public bool quirksMode = true;
    }
}
