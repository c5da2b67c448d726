/*
 * Returns Hash.Hash12 or Hash.Hash13 of the raw coordinates, without using Seed, Modifier or
 * tiling settings.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public class HashNoise : NoiseBase
    {
        public override float GetValue(float x, float y)
        {
            return Hash.Hash12(x, y);
        }

        public override float GetValue(float x, float y, float z)
        {
            return Hash.Hash13(x, y, z);
        }
    }
}
