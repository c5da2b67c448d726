namespace IXNOREN.World
{
    /// <summary>
    /// Captures the categories of world distance to track.
    /// </summary>
    public enum WorldSegmentDistance
    {
        /// <summary>
        /// World segment is on or near the player.
        /// </summary>
        Near,

        /// <summary>
        /// World segment is a few segments away.
        /// </summary>
        Medium,

        /// <summary>
        /// Distant world segment.
        /// </summary>
        Far
    }
}
