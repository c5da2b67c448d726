// Stand-in for UnityEngine's AnimationCurve: keys in time order and the curve through them (cubic Hermite
// segments from the keys' tangents), held at its end values outside its keys.
using System;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A float curve over time. Evaluate interpolates between the two keys around t with their tangents, and clamps
    /// t to the first and last key.
    /// </summary>
    [Serializable]
    public class AnimationCurve
    {
        private Keyframe[] Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, in time order; setting it replaces them all.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])Keys.Clone();
            // OrderBy is a stable sort, so keys at equal times keep the order they were given in.
            set => Keys = value == null ? new Keyframe[0] : value.OrderBy(key => key.time).ToArray();
        }

        /// <summary>A straight line from (timeStart, valueStart) to (timeEnd, valueEnd).</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }

        /// <summary>The curve's value at time; 0 for a curve without keys.</summary>
        public float Evaluate(float time)
        {
            if (Keys.Length == 0)
            {
                return 0f;
            }
            if (time <= Keys[0].time)
            {
                return Keys[0].value;
            }
            int last = Keys.Length - 1;
            if (time >= Keys[last].time)
            {
                return Keys[last].value;
            }

            int next = 1;
            while (Keys[next].time < time)
            {
                next++;
            }
            Keyframe k0 = Keys[next - 1];
            Keyframe k1 = Keys[next];
            float dt = k1.time - k0.time;
            if (dt <= 0f)
            {
                return k1.value;
            }
            // An infinite tangent makes the curve step: it holds k0's value up to k1.
            if (float.IsInfinity(k0.outTangent) || float.IsInfinity(k1.inTangent))
            {
                return k0.value;
            }

            float s = (time - k0.time) / dt;
            float s2 = s * s;
            float s3 = s2 * s;
            float h00 = 2f * s3 - 3f * s2 + 1f;
            float h10 = s3 - 2f * s2 + s;
            float h01 = -2f * s3 + 3f * s2;
            float h11 = s3 - s2;
            return h00 * k0.value + h10 * dt * k0.outTangent + h01 * k1.value + h11 * dt * k1.inTangent;
        }
    }
}
