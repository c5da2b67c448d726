namespace IXNOREN.General.Rendering.RenderFeature
{
    /// <summary>
    /// The renderer's material flags pass. Drawing and saving the texture are the renderer's own;
    /// this holds the request to save it.
    /// </summary>
    public static class MaterialFlagsPass
    {
        /// <summary>
        /// Set to ask the pass to save its texture for debugging.
        /// </summary>
        public static bool TriggerDebugSaveOfTexture { get; set; }
    }
}
