// Stand-in for the XNA Framework 3.1: the maths types (vectors, matrix, quaternion, MathHelper, Rectangle).
// XNA conventions: right-handed, row vectors; matrix and quaternion work is handed on to System.Numerics.
using System;
using S = System.Numerics;

namespace Microsoft.Xna.Framework
{
    public struct Vector2
    {
        public float X, Y;
        public static readonly Vector2 Zero = new Vector2(0, 0);

        public Vector2(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float Length() => (float)Math.Sqrt(X * X + Y * Y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.X * s, a.Y * s);
        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.X / s, a.Y / s);
    }

    public struct Vector3
    {
        public float X, Y, Z;
        public static readonly Vector3 Zero = new Vector3(0),
            UnitX = new Vector3(1, 0, 0), UnitY = new Vector3(0, 1, 0), UnitZ = new Vector3(0, 0, 1),
            Up = UnitY, Down = -UnitY, Right = UnitX, Left = -UnitX, Forward = -UnitZ, Backward = UnitZ;

        public Vector3(float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public Vector3(float v) : this(v, v, v)
        {
        }

        internal S.Vector3 N => new S.Vector3(X, Y, Z);
        internal static Vector3 F(S.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public float Length() => (float)Math.Sqrt(Dot(this, this));
        public static Vector3 Normalize(Vector3 v) => v / v.Length();
        public static float Dot(Vector3 a, Vector3 b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).Length();
        public static float DistanceSquared(Vector3 a, Vector3 b) => Dot(a - b, a - b);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * t;
        public static Vector3 Transform(Vector3 v, Matrix m) => F(S.Vector3.Transform(v.N, m.m));
        public static Vector3 Transform(Vector3 v, Quaternion q) => F(S.Vector3.Transform(v.N, q.N));
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.X, -a.Y, -a.Z);
        public static Vector3 operator *(Vector3 a, float s) => new Vector3(a.X * s, a.Y * s, a.Z * s);
        public static Vector3 operator *(float s, Vector3 a) => a * s;
        public static Vector3 operator /(Vector3 a, float s) => new Vector3(a.X / s, a.Y / s, a.Z / s);
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }
    }

    public struct Quaternion
    {
        public float X, Y, Z, W;
        public static readonly Quaternion Identity = new Quaternion(0, 0, 0, 1);

        public Quaternion(float x, float y, float z, float w)
        {
            X = x;
            Y = y;
            Z = z;
            W = w;
        }

        internal S.Quaternion N => new S.Quaternion(X, Y, Z, W);
        static Quaternion F(S.Quaternion q) => new Quaternion(q.X, q.Y, q.Z, q.W);

        public void Normalize() => this = F(S.Quaternion.Normalize(N));
        public static Quaternion CreateFromAxisAngle(Vector3 axis, float angle) => F(S.Quaternion.CreateFromAxisAngle(axis.N, angle));
        public static Quaternion operator +(Quaternion a, Quaternion b) => new Quaternion(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
        public static Quaternion operator *(Quaternion a, Quaternion b) => F(a.N * b.N);
    }

    /// <summary>
    /// Unlike XNA's Matrix, which has public fields M11 to M44, this stub offers its entries only
    /// through the internal System.Numerics matrix and Translation.
    /// </summary>
    public struct Matrix
    {
        internal S.Matrix4x4 m;
        public static readonly Matrix Identity = new Matrix(S.Matrix4x4.Identity);

        Matrix(S.Matrix4x4 m)
        {
            this.m = m;
        }

        public Vector3 Translation
        {
            get
            {
                return Vector3.F(m.Translation);
            }
            set
            {
                m.Translation = value.N;
            }
        }

        public static Matrix CreateLookAt(Vector3 position, Vector3 target, Vector3 up) => new Matrix(S.Matrix4x4.CreateLookAt(position.N, target.N, up.N));
        public static Matrix CreatePerspectiveFieldOfView(float fov, float aspect, float near, float far) => new Matrix(S.Matrix4x4.CreatePerspectiveFieldOfView(fov, aspect, near, far));
        public static Matrix CreateFromYawPitchRoll(float yaw, float pitch, float roll) => new Matrix(S.Matrix4x4.CreateFromYawPitchRoll(yaw, pitch, roll));
        public static Matrix CreateRotationX(float a) => new Matrix(S.Matrix4x4.CreateRotationX(a));
        public static Matrix CreateRotationZ(float a) => new Matrix(S.Matrix4x4.CreateRotationZ(a));
        public static Matrix operator *(Matrix a, Matrix b) => new Matrix(a.m * b.m);
    }

    public static class MathHelper
    {
        public const float TwoPi = (float)(Math.PI * 2), PiOver2 = (float)(Math.PI / 2), PiOver4 = (float)(Math.PI / 4);

        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    }

    public struct Rectangle
    {
        public int X, Y, Width, Height;

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }
}
