namespace IXNOREN.Utils
{
    /// <summary>
    /// The normal order is LoadingInProgress, LoadingComplete, MappingInProgress, Ready. Invalid
    /// means the reference path is invalid.
    /// </summary>
    public enum ResourceMapStatus
    {
        /// <summary>
        /// The reference path is invalid.
        /// </summary>
        Invalid,

        /// <summary>
        /// Asset loading is in progress.
        /// </summary>
        LoadingInProgress,

        /// <summary>
        /// Asset loading is complete.
        /// </summary>
        LoadingComplete,

        /// <summary>
        /// Mappings are in the process of getting assigned.
        /// </summary>
        MappingInProgress,

        /// <summary>
        /// Mappings have been assigned and the map is ready for use.
        /// </summary>
        Ready
    }
}
