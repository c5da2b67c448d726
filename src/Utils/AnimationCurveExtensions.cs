/*
 * Extension methods that copy an AnimationCurve and blend two curves key by key.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils
{
    public static class AnimationCurveExtensions
    {
        public static AnimationCurve Copy(this AnimationCurve source)
        {
            return new AnimationCurve(source.keys);
        }

        /// <summary>
        /// Keys are taken from both curves' times, and at each time the value is Mathf.Lerp(A, B,
        /// f), so f 0 gives curve A and f 1 gives curve B. Example: curve A has a key of 0 at t=1,
        /// B evaluates to 4 there, and f=0.5 gives a key of 2. Keys are rebuilt from time and value
        /// only, so the source tangents are not carried over.
        /// </summary>
        public static AnimationCurve Mix(this AnimationCurve curveA, AnimationCurve curveB, float f = 0.5f)
        {
            var newKeys = new List<Keyframe>();
            foreach (var keyA in curveA.keys)
            {
                var valueA = keyA.value;
                var valueB = curveB.Evaluate(keyA.time);

                newKeys.Add(new Keyframe(keyA.time, Mathf.Lerp(valueA, valueB, f)));
            }

            foreach (var keyB in curveB.keys)
            {
                // A B key whose time FloatEquals an existing key's time is skipped, because that
                // time was already blended in the first loop.
                if (!newKeys.Any(k => MathUtils.FloatEquals(k.time, keyB.time)))
                {
                    var valueA = curveA.Evaluate(keyB.time);
                    var valueB = keyB.value;

                    newKeys.Add(new Keyframe(keyB.time, Mathf.Lerp(valueA, valueB, f)));
                }
            }

            return new AnimationCurve(newKeys.ToArray());
        }
    }
}
