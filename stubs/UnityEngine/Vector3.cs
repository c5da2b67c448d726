// Stand-in for UnityEngine's Vector3: a 3D vector (left-handed, Y up) with its arithmetic, products and interpolation.
// The DataContract marks let MessagePack (the save files) write it as the array of its components,
// the form MessagePack's Unity formatters give the vector types.
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace UnityEngine
{
    /// <summary>
    /// Three float components; == compares within 1e-5 of the difference's length, as Unity documents.
    /// </summary>
    [DataContract]
    public struct Vector3 : IEquatable<Vector3>
    {
        [DataMember(Order = 0)] public float x;
        [DataMember(Order = 1)] public float y;
        [DataMember(Order = 2)] public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public void Set(float newX, float newY, float newZ)
        {
            x = newX;
            y = newY;
            z = newZ;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 one => new Vector3(1f, 1f, 1f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);
        public static Vector3 left => new Vector3(-1f, 0f, 0f);
        public static Vector3 right => new Vector3(1f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public static Vector3 back => new Vector3(0f, 0f, -1f);

        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public float sqrMagnitude => x * x + y * y + z * z;
        public Vector3 normalized => Normalize(this);

        public static float Magnitude(Vector3 vector) => vector.magnitude;
        public static float SqrMagnitude(Vector3 vector) => vector.sqrMagnitude;

        /// <summary>The vector scaled to length 1; zero when it is too short to normalize.</summary>
        public static Vector3 Normalize(Vector3 value)
        {
            float length = value.magnitude;
            return length > 1e-5f ? value / length : zero;
        }

        public void Normalize()
        {
            this = Normalize(this);
        }

        public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;

        public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
        {
            return new Vector3(
                lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.x * rhs.y - lhs.y * rhs.x);
        }

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        /// <summary>Component-wise product.</summary>
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

        /// <summary>a + (b - a) * t with t clamped to 0..1.</summary>
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>The projection of vector onto the line along onNormal; zero when onNormal has no length.</summary>
        public static Vector3 Project(Vector3 vector, Vector3 onNormal)
        {
            float sqrLength = Dot(onNormal, onNormal);
            if (sqrLength < float.Epsilon)
            {
                return zero;
            }
            return onNormal * (Dot(vector, onNormal) / sqrLength);
        }

        /// <summary>
        /// Turns current toward target by at most maxRadiansDelta, and moves its length toward target's by at most
        /// maxMagnitudeDelta (negative deltas turn and grow away).
        /// </summary>
        public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
        {
            float currentLength = current.magnitude;
            float targetLength = target.magnitude;
            if (currentLength < 1e-5f || targetLength < 1e-5f)
            {
                // No direction to turn from or to: move straight toward the target.
                Vector3 toTarget = target - current;
                float distance = toTarget.magnitude;
                if (distance <= maxMagnitudeDelta || distance < 1e-5f)
                {
                    return target;
                }
                return current + toTarget / distance * maxMagnitudeDelta;
            }

            Vector3 from = current / currentLength;
            Vector3 to = target / targetLength;
            float angle = MathF.Acos(Mathf.Clamp(Dot(from, to), -1f, 1f));
            Vector3 direction;
            if (angle < 1e-6f)
            {
                direction = to;
            }
            else
            {
                float turn = Math.Clamp(maxRadiansDelta, angle - MathF.PI, angle);
                // The axis of the turn; for opposite directions any perpendicular will do.
                Vector3 axis = Cross(from, to);
                if (axis.sqrMagnitude < 1e-12f)
                {
                    axis = Cross(from, MathF.Abs(from.x) < 0.9f ? right : up);
                }
                axis = Normalize(axis);
                Vector3 perpendicular = Cross(axis, from);
                direction = from * MathF.Cos(turn) + perpendicular * MathF.Sin(turn);
            }

            float length = currentLength;
            float delta = targetLength - currentLength;
            length += Math.Abs(delta) <= maxMagnitudeDelta ? delta : Math.Sign(delta) * maxMagnitudeDelta;
            return direction * length;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

        public static bool operator ==(Vector3 lhs, Vector3 rhs) => (lhs - rhs).sqrMagnitude < 1e-5f * 1e-5f;
        public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);

        public bool Equals(Vector3 other) => x.Equals(other.x) && y.Equals(other.y) && z.Equals(other.z);
        public override bool Equals(object other) => other is Vector3 v && Equals(v);
        public override int GetHashCode() => HashCode.Combine(x, y, z);

        public override string ToString()
        {
            var c = CultureInfo.InvariantCulture;
            return "(" + x.ToString("F2", c) + ", " + y.ToString("F2", c) + ", " + z.ToString("F2", c) + ")";
        }
    }
}
