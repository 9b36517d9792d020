/*
 * Declares a vertex layout whose VertexElements offsets follow the fields in declaration order:
 * Position at 0, Color at 12 as four packed bytes, TextureCoordinate at 16, Normal at 24, Tangent
 * at 36 and Binormal at 48. Reordering or adding a field means changing these offsets and
 * SizeInBytes together.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    /// <summary>
    /// A vertex of the level's threads: position, colour, texture coordinate and tangent frame.
    /// </summary>
    public struct VertexFull
    {
        public Vector3 Position;
        public Color Color;
        public Vector2 TextureCoordinate;
        public Vector3 Normal;
        public Vector3 Tangent;
        public Vector3 Binormal;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 16, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0),
            new VertexElement(0, 24, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Normal, 0),
            new VertexElement(0, 36, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Tangent, 0),
            new VertexElement(0, 48, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Binormal, 0)
        };

        /// <summary>
        /// 60 is the Binormal offset of 48 plus its 12 bytes.
        /// </summary>
        public const int SizeInBytes = 60;
    }
}
