/*
 * Common base for noise sources, holding seed, modifier and tiling settings and declaring 2D and
 * 3D GetValue. By default, Generate does nothing and reports success.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public abstract class NoiseBase
    {
        public virtual int Seed { get; set; } = 1337;
        public NoiseModifier Modifier;
        public int ModifierPower = 1;
        public bool Tiled;
        public float TilePeriod = 1;

        public abstract float GetValue(float x, float y);
        public abstract float GetValue(float x, float y, float z);

        public virtual bool RequiresPreGeneration => false;
        public virtual bool NativelyTileable => false;

        public virtual bool Generate(ThreadPool threadPool)
        {
            return true;
        }
    }
}
