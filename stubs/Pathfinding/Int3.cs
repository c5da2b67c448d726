// Stand-in for the A* Pathfinding Project's Int3: an integer position in thousandths of a world unit, as
// graph nodes store it.
using System;
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Integer coordinates; one world unit is Precision steps.
    /// </summary>
    public struct Int3
    {
        public const int Precision = 1000;

        public int x;
        public int y;
        public int z;

        public Int3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        /// <summary>
        /// The length, in Int3 units.
        /// </summary>
        public float magnitude => (float)Math.Sqrt((double)x * x + (double)y * y + (double)z * z);

        /// <summary>
        /// The length rounded to an integer: the default cost of a connection along this offset.
        /// </summary>
        public int costMagnitude => (int)Math.Round(magnitude);

        public static Int3 operator -(Int3 a, Int3 b)
        {
            return new Int3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static explicit operator Int3(Vector3 position)
        {
            return new Int3(
                (int)Math.Round(position.x * Precision),
                (int)Math.Round(position.y * Precision),
                (int)Math.Round(position.z * Precision));
        }

        public static explicit operator Vector3(Int3 position)
        {
            return new Vector3(
                position.x / (float)Precision,
                position.y / (float)Precision,
                position.z / (float)Precision);
        }
    }
}
