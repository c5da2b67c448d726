namespace IXNOREN
{
    // New option types should be added to the bottom of the list so as not to break existing saved Option asssets.
    public enum OptionType
    {
        /// <summary>
        /// Saved Option assets store these values by position. Append new entries only and never
        /// reorder them.
        /// </summary>
        GrassDensity,
        GrassRenderDistance,
        ScreenSpaceResolution,
        GrassStencilQuality,
        StencilResolution,
        WaterResolution,
        CloudQuality,
        MasterVolume,
        AmbientVolume,
        EffectVolume,
        InterfaceVolume,
        MusicVolume,
    }

    // Be careful with the names of these quality levels.  They are built to match the in-game quality panel options dropdown.
    public enum OptionsQualityLevel
    {
        /// <summary>
        /// The names must match the quality dropdown entries. Renaming one breaks that match.
        /// </summary>
        Off,
        Low,
        Medium,
        High
    }
}
