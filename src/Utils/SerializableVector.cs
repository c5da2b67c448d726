/*
 * Stores 2- or 3-component vectors as a List<float>, so they serialize as plain number arrays. The
 * x/y/z and r/g/b properties read and write the same list elements. The classes convert to and
 * from Unity vectors, colors and Unity.Mathematics types. The parameterless constructors leave the
 * list empty, so any component accessor throws ArgumentOutOfRangeException until elements are
 * added.
 */
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;

namespace IXNOREN.Utils
{
    [System.Serializable]
    public sealed class SerializableVector2 : List<float>
    {
        public float x { get => this[0]; set => this[0] = value; }
        public float y { get => this[1]; set => this[1] = value; }

        /// <summary>
        /// r and g alias x and y, so writing r also changes x.
        /// </summary>
        public float r { get => x; set => x = value; }
        public float g { get => y; set => y = value; }

        public SerializableVector2() { }

        public SerializableVector2(Vector2 source) : this(source.x, source.y) { }
        /// <summary>
        /// The z component of a float3 is dropped.
        /// </summary>
        public SerializableVector2(float3 source) : this(source.x, source.y) { }
        public SerializableVector2(float x, float y)
        {
            Add(x);
            Add(y);
        }

        /// <summary>
        /// Pads missing components with zero and ignores extra ones. For example, a list {5} gives
        /// [5, 0], and null gives [0, 0].
        /// </summary>
        public SerializableVector2(List<float> source)
        {
            if (source == null)
            {
                Add(0); Add(0);
            }
            else
            {
                Add(source.Count > 0 ? source[0] : 0f);
                Add(source.Count > 1 ? source[1] : 0f);
            }
        }

        public float2 ToFloat2() => new float2(x, y);
        public Vector2 ToVector2() => new Vector2(x, y);
        /// <summary>
        /// The color takes red and green from x and y. Blue and alpha come from the arguments.
        /// </summary>
        public Color ToColor(float blue = 0, float alpha = 1f) => new Color(r, g, blue, alpha);

        public static implicit operator SerializableVector2(Vector2 v) => new SerializableVector2(v);
        public static implicit operator SerializableVector2(float2 v) => new SerializableVector2((Vector2)v);
    }

    [System.Serializable]
    public sealed class SerializableVector3 : List<float>
    {
        public float x { get => this[0]; set => this[0] = value; }
        public float y { get => this[1]; set => this[1] = value; }
        public float z { get => this[2]; set => this[2] = value; }

        public float r { get => x; set => x = value; }
        public float g { get => y; set => y = value; }
        public float b { get => z; set => z = value; }

        public SerializableVector3() { }

        public SerializableVector3(Vector3 source) : this(source.x, source.y, source.z) { }
        public SerializableVector3(float3 source) : this(source.x, source.y, source.z) { }
        /// <summary>
        /// The color's alpha is not stored, so ToColor later uses its alpha argument, which
        /// defaults to 1.
        /// </summary>
        public SerializableVector3(Color source) : this(source.r, source.g, source.b) { }
        public SerializableVector3(float x, float y, float z)
        {
            Add(x);
            Add(y);
            Add(z);
        }

        /// <summary>
        /// The same padding as the 2D version: {1, 2} becomes [1, 2, 0].
        /// </summary>
        public SerializableVector3(List<float> source)
        {
            if (source == null)
            {
                Add(0); Add(0); Add(0);
            }
            else
            {
                Add(source.Count > 0 ? source[0] : 0f);
                Add(source.Count > 1 ? source[1] : 0f);
                Add(source.Count > 2 ? source[2] : 0f);
            }
        }

        public float3 ToFloat3() => new float3(x, y, z);
        public Vector3 ToVector3() => new Vector3(x, y, z);
        public Color ToColor(float alpha = 1f) => new Color(r, g, b, alpha);

        /// <summary>
        /// Each implicit conversion allocates a new list.
        /// </summary>
        public static implicit operator SerializableVector3(Vector3 v) => new SerializableVector3(v);
        public static implicit operator SerializableVector3(float3 v) => new SerializableVector3(v);
        public static implicit operator SerializableVector3(Color c) => new SerializableVector3(c);
    }
}
