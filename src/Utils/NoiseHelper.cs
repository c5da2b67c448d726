/*
 * Lists noise algorithm choices and post-modifiers, and, in the World namespace, a ScaleMode that
 * picks none, clamping or scaling.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public enum NoiseImplementation
    {
        Unknown,

        Simplex,
        Gradient,
        Texture,

        Hash,
        DiamondSquare,
        DiamondSquareGpu,
        Worley
    }
    
    public enum NoiseModifier
    {
        None,
        Ridges,
        Valleys,
        Squared
    }
}

namespace IXNOREN.World
{
    public enum ScaleMode
    {
        None,
        Clamped,
        Scaled
    }
}
