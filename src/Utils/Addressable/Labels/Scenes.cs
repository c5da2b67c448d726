namespace IXNOREN.Utils.Addressable.Labels
{
    /// <summary>
    /// Label reference for scene assets.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Primary label for scene assets.
        /// </summary>
        public const string Label = "Scene";
    }
}
