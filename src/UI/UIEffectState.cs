using UnityEngine;

namespace IXNOREN.UI
{
    /// <summary>
    /// Defines the progress of the effect.
    /// </summary>
    public enum UIEffectState
    {
        /// <summary>
        /// None means the effect has not started.
        /// </summary>
        None,
        InProgress,
        Done
    }
}
