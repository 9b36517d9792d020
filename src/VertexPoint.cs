/*
 * Declares a point-sprite vertex layout whose element offsets follow the fields in order: Position
 * at 0, the four packed colour bytes at 12, size at 16 and Texcoord at 20. SizeInBytes must be
 * changed along with any field.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LSystemSpace
{
    /// <summary>
    /// A point sprite vertex: position, colour, point size and texture coordinate.
    /// </summary>
    public struct VertexPoint
    {
        public Vector3 Position;
        public Color Color;
        public float size;
        public Vector2 Texcoord;

        public static readonly VertexElement[] VertexElements = new VertexElement[]
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0),
            new VertexElement(0, 16, VertexElementFormat.Single, VertexElementMethod.Default, VertexElementUsage.PointSize, 0),
            new VertexElement(0, 20, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        /// <summary>
        /// 28 is the Texcoord offset of 20 plus two 4-byte floats.
        /// </summary>
        public const int SizeInBytes = 28;

        public VertexPoint(Vector3 position, Color color, float size)
        {
            Position = position;
            Color = color;
            this.size = size;
            // Leaves the texture coordinate at zero.
            Texcoord = Vector2.Zero;
        }
    }
}
