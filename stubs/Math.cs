// Stands in for the Unity engine: its vector, rotation and number helpers, with real math.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        internal Vector3(N.Vector3 v) : this(v.X, v.Y, v.Z) { }
        internal N.Vector3 n => new N.Vector3(x, y, z);

        /// <summary>
        /// Any index other than 0 or 1 gives z in this stub, whereas Unity's Vector3 indexer throws
        /// for an index outside 0 to 2.
        /// </summary>
        public float this[int index] => index == 0 ? x : index == 1 ? y : z;
        public float magnitude => n.Length();

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);

        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.n + b.n);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.n - b.n);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.n * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.n / d);
        /// <summary>
        /// Components are compared exactly in this stub, whereas Unity's == treats vectors as equal
        /// when they lie within about 1e-5 of each other.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.n == b.n;
        public static bool operator !=(Vector3 a, Vector3 b) => a.n != b.n;
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => n.GetHashCode();
        public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
    }

    public struct Quaternion
    {
        N.Quaternion q;

        Quaternion(N.Quaternion q)
        {
            this.q = N.Quaternion.Normalize(q);
        }

        public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

        // Unity's order: z first, then x, then y, each about the world axes.
        public static Quaternion Euler(float x, float y, float z) => About(N.Vector3.UnitY, y) * About(N.Vector3.UnitX, x) * About(N.Vector3.UnitZ, z);

        static Quaternion About(N.Vector3 axis, float degrees) => new Quaternion(N.Quaternion.CreateFromAxisAngle(axis, degrees * MathF.PI / 180f));

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            N.Vector3 from = N.Vector3.Normalize(fromDirection.n), to = N.Vector3.Normalize(toDirection.n);
            return new Quaternion(new N.Quaternion(N.Vector3.Cross(from, to), 1f + N.Vector3.Dot(from, to)));
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new Quaternion(N.Quaternion.Lerp(a.q, b.q, Mathf.Clamp01(t)));
        public static Quaternion Inverse(Quaternion rotation) => new Quaternion(N.Quaternion.Inverse(rotation.q));

        public Vector3 eulerAngles
        {
            get
            {
                float x = q.X, y = q.Y, z = q.Z, w = q.W;
                float sinPitch = Math.Clamp(-2f * (y * z - w * x), -1f, 1f);
                float yaw, roll = 0f;
                // Looking straight up or down, yaw and roll turn about one axis, so roll is kept at 0.
                if (MathF.Abs(sinPitch) > 0.99999f)
                {
                    yaw = MathF.Atan2(2f * (w * y - x * z), 1f - 2f * (y * y + z * z));
                }
                else
                {
                    yaw = MathF.Atan2(2f * (x * z + w * y), 1f - 2f * (x * x + y * y));
                    roll = MathF.Atan2(2f * (x * y + w * z), 1f - 2f * (x * x + z * z));
                }
                return new Vector3(Degrees(MathF.Asin(sinPitch)), Degrees(yaw), Degrees(roll));
            }
            set { this = Euler(value.x, value.y, value.z); }
        }

        static float Degrees(float radians) => (radians * 180f / MathF.PI % 360f + 360f) % 360f;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => new Vector3(N.Vector3.Transform(point.n, rotation.q));
    }

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float Clamp01(float value) => Clamp(value, 0f, 1f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Sqrt(float f) => MathF.Sqrt(f);
    }

    // Only named by IKFootControl's unused debug drawing.
    public struct Color { }
}
