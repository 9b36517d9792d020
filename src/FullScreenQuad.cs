/*
 * Four corners of a quad spanning clip space at depth 1, with texture V inverted against Y so the
 * top edge samples v = 0; the order suits a four-vertex triangle strip.
 */
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace LSystemSpace
{
    public static class FullScreenQuad
    {
        public static VertexPositionTexture[] Vertices = {
            new VertexPositionTexture(new Vector3(1f, -1f, 1f), new Vector2(1f, 1f)),
            new VertexPositionTexture(new Vector3(-1f, -1f, 1f), new Vector2(0.0f, 1f)),
            new VertexPositionTexture(new Vector3(1f, 1f, 1f), new Vector2(1f, 0.0f)),
            new VertexPositionTexture(new Vector3(-1f, 1f, 1f), new Vector2(0.0f, 0.0f))
                 };
    }
}
