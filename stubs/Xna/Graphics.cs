// Stand-in for the XNA Framework 3.1: the graphics device. The back buffer and render targets are
// System.Drawing bitmaps (Clear and SpriteBatch draw into them); the 3D calls take their arguments and draw nothing.
using System;
using System.Drawing;
using D = System.Drawing;

namespace Microsoft.Xna.Framework.Graphics
{
    public class GraphicsDevice
    {
        internal Bitmap back;
        RenderTarget2D target;
        public PresentationParameters PresentationParameters { get; } = new PresentationParameters();
        public RenderState RenderState { get; } = new RenderState();
        public VertexStreamCollection Vertices { get; } = new VertexStreamCollection();
        public VertexDeclaration VertexDeclaration { get; set; }
        public IndexBuffer Indices { get; set; }
        internal Bitmap Target => target != null ? target.texture.bmp : back;

        internal GraphicsDevice(int width, int height)
        {
            Resize(width, height);
        }

        internal void Resize(int width, int height)
        {
            if (back != null && back.Width == width && back.Height == height)
            {
                return;
            }
            Bitmap old = back;
            back = new Bitmap(width, height);
            PresentationParameters.BackBufferWidth = width;
            PresentationParameters.BackBufferHeight = height;
            if (old != null)
            {
                old.Dispose();
            }
        }

        public void Clear(Color color)
        {
            using (D.Graphics g = D.Graphics.FromImage(Target))
            {
                g.Clear(D.Color.FromArgb(color.A, color.R, color.G, color.B));
            }
        }

        /// <summary>
        /// This stub ignores the index and keeps a single target, where XNA sets a separate target
        /// at each index. Passing null makes Target return the back buffer again.
        /// </summary>
        public void SetRenderTarget(int index, RenderTarget2D renderTarget) => target = renderTarget;

        /// <summary>
        /// The ramp has no effect in this stub, while XNA applies it to the display.
        /// </summary>
        public void SetGammaRamp(bool calibrate, GammaRamp ramp)
        {
        }

        public void DrawUserPrimitives<T>(PrimitiveType type, T[] data, int offset, int count)
        {
        }

        public void DrawIndexedPrimitives(PrimitiveType type, int baseVertex, int minVertexIndex, int numVertices, int startIndex, int count)
        {
        }
    }

    public class PresentationParameters
    {
        public int BackBufferWidth, BackBufferHeight;
    }

    /// <summary>
    /// This stub only stores these flags and never reads them, whereas XNA applies them to later
    /// drawing.
    /// </summary>
    public class RenderState
    {
        public bool AlphaBlendEnable, AlphaTestEnable, PointSpriteEnable, DepthBufferEnable, DepthBufferWriteEnable;
        public Blend DestinationBlend;
    }

    public enum Blend { One }

    public enum PrimitiveType { PointList, LineStrip, TriangleList, TriangleStrip }

    public class GammaRamp
    {
        public void SetRed(short[] value)
        {
        }

        public void SetGreen(short[] value)
        {
        }

        public void SetBlue(short[] value)
        {
        }
    }

    public class DisplayMode
    {
        public int Width { get; internal set; }
        public int Height { get; internal set; }
    }

    public class GraphicsAdapter
    {
        public static GraphicsAdapter DefaultAdapter { get; } = new GraphicsAdapter();

        /// <summary>
        /// This stub returns a fixed list of five modes, not the modes the display adapter really
        /// offers, as XNA does.
        /// </summary>
        public DisplayMode[] SupportedDisplayModes { get; } =
        {
            new DisplayMode { Width = 800, Height = 600 }, new DisplayMode { Width = 1024, Height = 768 },
            new DisplayMode { Width = 1280, Height = 720 }, new DisplayMode { Width = 1280, Height = 1024 },
            new DisplayMode { Width = 1920, Height = 1080 }
        };
    }

    public enum VertexElementFormat { Single, Vector2, Vector3, Color }

    public enum VertexElementMethod { Default }

    public enum VertexElementUsage { Position, Color, TextureCoordinate, Normal, Tangent, Binormal, PointSize }

    public struct VertexElement
    {
        public VertexElement(short stream, short offset, VertexElementFormat format, VertexElementMethod method, VertexElementUsage usage, byte usageIndex)
        {
        }
    }

    public class VertexDeclaration
    {
        public VertexDeclaration(GraphicsDevice device, VertexElement[] elements)
        {
        }
    }

    public struct VertexPositionColor
    {
        public Vector3 Position;
        public Color Color;
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Color, VertexElementMethod.Default, VertexElementUsage.Color, 0)
        };

        public VertexPositionColor(Vector3 position, Color color)
        {
            Position = position;
            Color = color;
        }
    }

    public struct VertexPositionTexture
    {
        public Vector3 Position;
        public Vector2 TextureCoordinate;
        public static readonly VertexElement[] VertexElements =
        {
            new VertexElement(0, 0, VertexElementFormat.Vector3, VertexElementMethod.Default, VertexElementUsage.Position, 0),
            new VertexElement(0, 12, VertexElementFormat.Vector2, VertexElementMethod.Default, VertexElementUsage.TextureCoordinate, 0)
        };

        public VertexPositionTexture(Vector3 position, Vector2 textureCoordinate)
        {
            Position = position;
            TextureCoordinate = textureCoordinate;
        }
    }

    public enum BufferUsage { WriteOnly }

    public class VertexBuffer
    {
        public VertexBuffer(GraphicsDevice device, int sizeInBytes, BufferUsage usage)
        {
        }

        /// <summary>
        /// This stub drops the data, while XNA copies it into the buffer.
        /// </summary>
        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void Dispose()
        {
        }
    }

    public class IndexBuffer
    {
        public IndexBuffer(GraphicsDevice device, Type indexType, int elementCount, BufferUsage usage)
        {
        }

        public void SetData<T>(T[] data) where T : struct
        {
        }

        public void Dispose()
        {
        }
    }

    public class VertexStream
    {
        public void SetSource(VertexBuffer buffer, int offsetInBytes, int vertexStride)
        {
        }
    }

    public class VertexStreamCollection
    {
        readonly VertexStream stream = new VertexStream();
        public VertexStream this[int index] => stream;
    }
}
