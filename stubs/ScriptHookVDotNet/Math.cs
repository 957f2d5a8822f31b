// Stand-in for ScriptHookVDotNet's GTA.Math: the vector types the mod uses.
using System;

namespace GTA.Math
{
    public struct Vector3
    {
        public float X, Y, Z;

        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

        public static Vector3 Zero => new Vector3(0f, 0f, 0f);

        public float Length() => (float)System.Math.Sqrt(X * X + Y * Y + Z * Z);

        public float DistanceTo(Vector3 position) => (position - this).Length();

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3 operator *(float s, Vector3 v) => new Vector3(s * v.X, s * v.Y, s * v.Z);
        public static Vector3 operator *(Vector3 v, float s) => s * v;

        /// <summary>
        /// Prints three invariant numbers with at most two decimals, unlike ScriptHookVDotNet's
        /// Vector3, whose text labels each axis.
        /// </summary>
        public override string ToString() => FormattableString.Invariant($"{X:0.##} {Y:0.##} {Z:0.##}");
    }

    public struct Vector4
    {
        public float X, Y, Z, W;

        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }

        public static Vector4 Zero => new Vector4(0f, 0f, 0f, 0f);
    }

    public enum EulerRotationOrder { XYZ, XZY, YXZ, YZX, ZXY, ZYX }
}
