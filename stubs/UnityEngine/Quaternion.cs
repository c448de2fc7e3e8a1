// Stand-in for Unity's Quaternion, with Unity's conventions: Euler(x, y, z) turns about z, then x,
// then y, and Euler angles read back in 0..360.
using System;

namespace UnityEngine
{
    public struct Quaternion
    {
        public float x;

        public float y;

        public float z;

        public float w;

        /// <summary>
        /// The constructor is internal in this stub, unlike Unity, where Quaternion(x, y, z, w) is
        /// public.
        /// </summary>
        internal Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(float x, float y, float z)
        {
            return Axis(1, y) * Axis(0, x) * Axis(2, z);
        }

        internal static Quaternion Euler(Vector3 angles) => Euler(angles.x, angles.y, angles.z);

        static Quaternion Axis(int axis, float degrees)
        {
            double half = degrees * Math.PI / 360.0;
            Quaternion q = identity;
            q.w = (float)Math.Cos(half);
            float s = (float)Math.Sin(half);
            if (axis == 0) q.x = s;
            else if (axis == 1) q.y = s;
            else q.z = s;
            return q;
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized;
            Vector3 to = toDirection.normalized;
            float dot = Vector3.Dot(from, to);
            if (dot >= 0.999999f)
            {
                return identity;
            }
            if (dot <= -0.999999f)
            {
                Vector3 axis = Vector3.Cross(from, new Vector3(1f, 0f, 0f));
                if (axis.magnitude < 1E-03f)
                {
                    axis = Vector3.Cross(from, Vector3.up);
                }
                axis = axis.normalized;
                return new Quaternion(axis.x, axis.y, axis.z, 0f);
            }
            Vector3 c = Vector3.Cross(from, to);
            return new Quaternion(c.x, c.y, c.z, 1f + dot).Normalized();
        }

        internal Quaternion Normalized()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z + w * w);
            return length < 1E-06f ? identity : new Quaternion(x / length, y / length, z / length, w / length);
        }

        internal Quaternion Inverse() => new Quaternion(-x, -y, -z, w);

        /// <summary>
        /// eulerAngles is internal and has no setter in this stub, unlike Unity, where it is public
        /// and can be set.
        /// </summary>
        internal Vector3 eulerAngles
        {
            get
            {
                double m02 = 2.0 * (x * z + w * y), m22 = 1.0 - 2.0 * (x * x + y * y);
                double m10 = 2.0 * (x * y + w * z), m11 = 1.0 - 2.0 * (x * x + z * z);
                double m12 = 2.0 * (y * z - w * x);
                double m00 = 1.0 - 2.0 * (y * y + z * z), m20 = 2.0 * (x * z - w * y);
                double ex, ey, ez;
                if (Math.Abs(m12) < 0.999999)
                {
                    ex = Math.Asin(-m12);
                    ey = Math.Atan2(m02, m22);
                    ez = Math.Atan2(m10, m11);
                }
                else
                {
                    ex = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
                    ey = Math.Atan2(-m20, m00);
                    ez = 0.0;
                }
                return Wrap(new Vector3((float)(ex * 180.0 / Math.PI), (float)(ey * 180.0 / Math.PI), (float)(ez * 180.0 / Math.PI)));
            }
        }

        internal static Vector3 Wrap(Vector3 angles)
        {
            for (int axis = 0; axis < 3; axis++)
            {
                angles[axis] = Mathf.Repeat(angles[axis], 360f);
            }
            return angles;
        }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2f;
            return v + t * q.w + Vector3.Cross(axis, t);
        }
    }
}
