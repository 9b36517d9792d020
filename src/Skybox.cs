/*
 * Builds vertex arrays for a skybox cube and a square sun, both as VertexPositionTexture data for
 * the caller to draw. createSkybox names the eight corners of a cube spanning -1 to 1 and passes
 * four corners per face to createFace. createFace writes two triangles into a shared 36-vertex
 * array at offsets 0, 6 and onward up to 30. createSun builds a four-vertex quad opposite the
 * light direction.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

namespace LSystemSpace
{
    public static class Skybox
    {
        public static VertexPositionTexture[] createSkybox()
        {
            // Corner names starting with a lie on z=+1 and those starting with b on z=-1; the
            // suffix picks the signs of x and y.
            Vector3 at = new Vector3(1.0f, 1.0f, 1.0f);
            Vector3 atb = new Vector3(1.0f, -1.0f, 1.0f);
            Vector3 atc = new Vector3(-1.0f, 1.0f, 1.0f);
            Vector3 atd = new Vector3(-1.0f, -1.0f, 1.0f);
            Vector3 bt = new Vector3(1.0f, 1.0f, -1.0f);
            Vector3 btb = new Vector3(1.0f, -1.0f, -1.0f);
            Vector3 btc = new Vector3(-1.0f, 1.0f, -1.0f);
            Vector3 btd = new Vector3(-1.0f, -1.0f, -1.0f);
            // Six faces of two triangles with three vertices each gives 36 vertices.
            VertexPositionTexture[] vertices = new VertexPositionTexture[36];
            createFace(at, atb, atc, atd, vertices, 0);
            createFace(bt, btb, at, atb, vertices, 6);
            createFace(atb, btb, atd, btd, vertices, 12);
            createFace(btc, atc, bt, at, vertices, 18);
            createFace(atc, atd, btc, btd, vertices, 24);
            createFace(btc, btd, bt, btb, vertices, 30);
            return vertices;
        }

        public static VertexPositionTexture[] createSun(float size, Vector3 lightingDir)
        {
            // The sun is centred at -lightingDir, on the side the light comes from, so with a unit
            // lightingDir it lies on the unit sphere.
            Vector3 center = -lightingDir;
            Vector3 right = new Vector3(0.0f, 0.0f, 1.0f) * size;
            // The two axes are perpendicular (their dot product is 0), so the quad is square, with
            // 2*size per side. Its orientation is fixed whatever lightingDir is.
            Vector3 up = Vector3.Normalize(new Vector3(-1.0f, 1.0f, 0.0f)) * size;
            VertexPositionTexture[] vpt = new VertexPositionTexture[4];
            // The UV corners and the vertex order match createFace, with vertices 0 and 3
            // diagonally opposite.
            vpt[0] = new VertexPositionTexture(center - right - up, new Vector2(0.0f, 0.0f));
            vpt[1] = new VertexPositionTexture(center + right - up, new Vector2(1.0f, 0.0f));
            vpt[2] = new VertexPositionTexture(center - right + up, new Vector2(0.0f, 1.0f));
            vpt[3] = new VertexPositionTexture(center + right + up, new Vector2(1.0f, 1.0f));
            return vpt;
        }

        /// <summary>
        /// v1 and v4 must be diagonally opposite corners, because the triangles (v1,v2,v3) and
        /// (v2,v3,v4) share the v2–v3 edge. The UVs map the texture once across the whole face.
        /// </summary>
        static void createFace(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4, VertexPositionTexture[] vs, int offset)
        {
            vs[offset] = new VertexPositionTexture(v1, new Vector2(0.0f, 0.0f));
            vs[offset + 1] = new VertexPositionTexture(v2, new Vector2(1.0f, 0.0f));
            vs[offset + 2] = new VertexPositionTexture(v3, new Vector2(0.0f, 1.0f));
            vs[offset + 3] = new VertexPositionTexture(v2, new Vector2(1.0f, 0.0f));
            vs[offset + 4] = new VertexPositionTexture(v3, new Vector2(0.0f, 1.0f));
            vs[offset + 5] = new VertexPositionTexture(v4, new Vector2(1.0f, 1.0f));
        }
    }
}
