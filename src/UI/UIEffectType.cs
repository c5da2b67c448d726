namespace IXNOREN.UI
{
    /// <summary>
    /// Determines the way that an effect progresses, whether it lingers then disappears, or gradually changes over time.
    /// </summary>
    public enum UIEffectType
    {
        /// <summary>
        /// None is the default type.
        /// </summary>
        None,
        Fade,
        Sweep
    }
}
