using UnityEngine;

namespace IXNOREN.Utils
{
    // Reference for AnimationCurves
    // https://easings.net/
    // https://www.desmos.com/calculator
    // Easings.net is the visual reference, but Desmos makes it chart correctly with the ranges for the animation curves.
    // Some of these can be pulled down to a 0-1 range in Desmos to view better.

#region EasingType enum
    /// <summary>
    /// For the inspector for the easing functions.  The index corresponds to the index of the easing function in the dictionary.
    /// </summary>
    public enum EasingType
    {
        /// <summary>
        /// The order must match the order of the easing functions in the dictionary. Appending is
        /// safe, but reordering changes which curve a saved index selects.
        /// </summary>
        Linear,
        InSine,
        OutSine,
        InOutSine,
        InQuad,
        OutQuad,
        InOutQuad,
        InCubic,
        OutCubic,
        InOutCubic,
        InQuartic,
        OutQuartic,
        InOutQuartic,
        InQuintic,
        OutQuintic,
        InOutQuintic,
        InExponential,
        OutExponential,
        InOutExponential,
        InCirc,
        OutCirc,
        InOutCirc,
        InBack,
        OutBack,
        InOutBack,
        InElastic,
        OutElastic,
        InOutElastic,
        InBounce,
        OutBounce,
        InOutBounce
    }
#endregion
}
