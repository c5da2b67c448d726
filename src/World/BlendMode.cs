namespace IXNOREN.World
{
    /// <summary>
    /// Used by ExclusionArea to determine what state the exclusion area should be in.
    /// </summary>
    public enum BlendMode
    {
        /// <summary>
        /// None is the default. Interpolate blends between values rather than combining them.
        /// </summary>
        None,
        Set,
        Add,
        Subtract,
        Multiply,
        Min,
        Max,
        Interpolate
    }
}
