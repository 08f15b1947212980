// Stand-in for UnityEngine's value types (the engine cannot run here): Vector2, Vector3, Quaternion,
// Rect, Color, Ray, RaycastHit and Mathf, with the plain formulas the scripts and the stand-in need.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static float Distance(Vector2 a, Vector2 b) { float dx = a.x - b.x, dy = a.y - b.y; return (float)Math.Sqrt(dx * dx + dy * dy); }
        /// <summary>
        /// Only Vector2 converts implicitly to Vector3 here, with z set to 0; Unity also converts
        /// Vector3 to Vector2 implicitly by dropping z, so that conversion fails to compile against
        /// this stub.
        /// </summary>
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);

        /// <summary>
        /// magnitude, Dot, Cross and Scale are internal here, unlike Unity, where they are public
        /// members scripts can call.
        /// </summary>
        internal float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        internal static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        internal static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        internal static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = t < 0 ? 0 : t > 1 ? 1 : t;
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }
        public static Vector3 Normalize(Vector3 v)
        {
            float m = v.magnitude;
            return m > 1e-5f ? new Vector3(v.x / m, v.y / m, v.z / m) : zero;
        }
        public static float Angle(Vector3 a, Vector3 b)
        {
            double d = Math.Sqrt((double)Dot(a, a) * Dot(b, b));
            if (d < 1e-15) return 0;
            double c = Math.Clamp(Dot(a, b) / d, -1.0, 1.0);
            return (float)(Math.Acos(c) * 180.0 / Math.PI);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
    }

    // Values are kept as set (never normalised), so recorded rotations come back unchanged.
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float x2 = q.x * 2, y2 = q.y * 2, z2 = q.z * 2;
            float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2, xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
            float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
            return new Vector3(
                (1 - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
                (xy + wz) * v.x + (1 - (xx + zz)) * v.y + (yz - wx) * v.z,
                (xz - wy) * v.x + (yz + wx) * v.y + (1 - (xx + yy)) * v.z);
        }

        public static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 1 || n == 0) return new Quaternion(-q.x, -q.y, -q.z, q.w);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            Vector3 n = Vector3.Normalize(axis);
            if (n.x == 0 && n.y == 0 && n.z == 0) return identity;
            double h = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(h);
            return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
        }

        // Unity's order: about z, then x, then y.
        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, new Vector3(0, 1, 0)) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, new Vector3(0, 0, 1));

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = Vector3.Normalize(forward);
            if (f.x == 0 && f.y == 0 && f.z == 0) return identity;
            Vector3 r = Vector3.Normalize(Vector3.Cross(Vector3.up, f));
            if (r.x == 0 && r.y == 0 && r.z == 0) r = new Vector3(1, 0, 0);
            Vector3 u = Vector3.Cross(f, r);
            // rotation matrix with columns r, u, f
            float m00 = r.x, m01 = u.x, m02 = f.x, m10 = r.y, m11 = u.y, m12 = f.y, m20 = r.z, m21 = u.z, m22 = f.z;
            float tr = m00 + m11 + m22;
            if (tr > 0)
            {
                float s = (float)Math.Sqrt(tr + 1) * 2;
                return new Quaternion((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, s / 4);
            }
            if (m00 > m11 && m00 > m22)
            {
                float s = (float)Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new Quaternion(s / 4, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s);
            }
            if (m11 > m22)
            {
                float s = (float)Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new Quaternion((m01 + m10) / s, s / 4, (m12 + m21) / s, (m02 - m20) / s);
            }
            float t = (float)Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return new Quaternion((m02 + m20) / t, (m12 + m21) / t, t / 4, (m10 - m01) / t);
        }
    }

    // Only the size is kept: nothing reads a rectangle's position here.
    public struct Rect
    {
        public float width, height;
        public Rect(float x, float y, float width, float height) { this.width = width; this.height = height; }
    }

    // No channels are kept: nothing reads a colour here.
    public struct Color
    {
        /// <summary>
        /// green here is the all-default struct, whereas Unity's Color.green is (0, 1, 0, 1).
        /// </summary>
        public static Color green => new Color();
    }

    public struct Ray
    {
        internal Vector3 origin, direction;
        /// <summary>
        /// This constructor and the origin and direction fields are internal, so scripts cannot
        /// build or read a Ray, unlike Unity, which has a public constructor and public origin and
        /// direction properties.
        /// </summary>
        internal Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = Vector3.Normalize(direction); }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// These are writable public fields here, whereas Unity exposes collider and point as
        /// read-only properties.
        /// </summary>
        public Collider collider;
        public Vector3 point;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;
        public static float Abs(float f) => Math.Abs(f);
        /// <summary>
        /// Only the int overload exists here, unlike Unity, which also has float and params
        /// overloads.
        /// </summary>
        public static int Min(int a, int b) => Math.Min(a, b);
        public static bool Approximately(float a, float b) =>
            Math.Abs(b - a) < Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8);
    }
}
