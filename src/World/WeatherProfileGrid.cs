using UnityEngine;

using IXNOREN.Utils;

namespace IXNOREN.World
{
    /// <summary>
    /// A grid of cells for smoothing weather changes in transition zones.
    /// </summary>
    public sealed class WeatherProfileGrid
    {
        // --------------------------------------------------------------
        // Constants
        
        /// <summary>
        /// The size of each individual cell in this grid.
        /// </summary>
        public const int CellDimension = 512;
        /// <summary>
        /// The grid is 5×5 cells of 512 units each, which covers 2560 units around the camera.
        /// </summary>
        public const int CellCount = 5;
        /// <summary>
        /// Reciprocal of the total cell count, 1/25 = 0.04. Multiplying a sum over all 25 cells by
        /// it gives their average.
        /// </summary>
        public const float OneOverCellCount = 1f / (CellCount * CellCount);
        
        // --------------------------------------------------------------
        // Public Fields

        /// <summary>Determines if this grid has been updated since the last invocation of this method.</summary>
        public bool HasUpdated;

        /// <summary>The time of the last update.</summary>
        private float LastUpdate;
        
        /// <summary>Determines if the weather averages are out of date and require recalculation.</summary>
        private bool IsAverageOutOfDate;

        // --------------------------------------------------------------
        // Constants
        
        /// <summary>The amount of time that has to pass before the state of this system will be updated to account for all weather storm sources.</summary>
        private const float StormUpdateRate = 2f;
        
        // --------------------------------------------------------------
        // Public Property

        /// <summary>Governing weather manager.</summary>
        public WeatherManager Manager { get; }

        /// <summary>Currently active weather profile.</summary>
        public WeatherProfile CurrentProfile { get; private set; }

        // --------------------------------------------------------------
        // Internal Property

        /// <summary>Last known profile to override the weather with.</summary>
        private WeatherProfile PreviousProfile { get; set; }

        /// <summary>The target profile which the game state will (or will not) transition to. Represents the average of all individual weather profiles in the grid.</summary>
        private WeatherProfile TargetProfile { get; set; }

        // --------------------------------------------------------------
        // Private Fields

        /// <summary>Collection of weather profiles.</summary>
        private WeatherProfileGridCell[,] Grid = new WeatherProfileGridCell[CellCount, CellCount];

        /// <summary>The time of the last storm update.</summary>
        private float LastStormUpdate = -StormUpdateRate;

        /// <summary>Determines if an update is required. If this is set to false, we can optimize by returning early instead of updating the weather system.</summary>
        private bool RequiresUpdate;

        // --------------------------------------------------------------
        // Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="WeatherProfileGrid"/> class.
        /// </summary>
        /// <param name="manager">The governing manager of the weather grid.</param>
        /// <param name="current">The initial profile.</param>
        /// <param name="previous">The last profile.</param>
        /// <param name="target">The target profile. (Essentially should be equal to initial profile.)</param>
        public WeatherProfileGrid(WeatherManager manager, WeatherProfile current, WeatherProfile previous, WeatherProfile target)
        {
            // SetAllProfiles runs before CurrentProfile is assigned. It fills every cell with the
            // initial profile, which the Mix methods need because they read every cell's Profile.
            Manager = manager;
            SetAllProfiles(current);
            CurrentProfile = current;
            PreviousProfile = previous;
            TargetProfile = target;

            // All flags are cleared here, so nothing transitions until a cell actually changes.
            // The initial, previous and target profiles are expected to agree at this point.
            RequiresUpdate = false;
            IsAverageOutOfDate = false;
            HasUpdated = true;
        }

        // --------------------------------------------------------------
        // Public Interface

        /// <summary>
        /// Sets all profiles in this grid to the provided profile.
        /// </summary>
        /// <param name="profile">Profile to use.</param>
        /// <param name="force">Determines if we should set all profiles even if the same profile is already in use.</param>
        public void SetAllProfiles(WeatherProfile profile, bool force = false)
        {
            // A null profile leaves the grid untouched. Any cells that were never filled stay
            // null.
            if (profile == null)
                return;

            // Z is the outer loop and x the inner loop. The order does not matter here because
            // each cell is set independently.
            for (var z = 0; z < CellCount; ++z)
            {
                for (var x = 0; x < CellCount; ++x)
                {
                    SetProfile(x, z, profile, force);
                }
            }
        }

        /// <summary>
        /// Sets profile at the specified X and Y coordinates.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="z">Z coordinate.</param>
        /// <param name="profile">Profile to set.</param>
        /// <param name="force">Determines if we should set the specified <paramref name="profile"/> even if it's the same profile already in place.</param>
        public void SetProfile(int x, int z, WeatherProfile profile, bool force = false)
        {
            // Coordinates outside 0..4 are ignored silently.
            if (x < 0 || z < 0 || x >= CellCount || z >= CellCount)
                return;
            
            // Skips the change when the cell already holds a profile with the same Id. This
            // comparison is by Id, not by reference. Profile is dereferenced without a null check.
            if (!force && string.Equals(Grid[x, z]?.Profile?.Id, profile.Id))
                return;
            
            if (Grid[x, z] == null)
                Grid[x, z] = new WeatherProfileGridCell(profile);
            else
                Grid[x, z].Profile = profile;

            // The transition timer restarts from now. A fade already in progress will therefore
            // restart from progress 0 whenever any cell changes.
            LastUpdate = Time.time;
            // Both flags are needed. One recalculates the average, the other lets
            // TransitionToAverage run instead of returning early.
            IsAverageOutOfDate = true;
            RequiresUpdate = true; // can return early on Update() if false
        }

        /// <summary>
        /// Sets the storm intensity of the cell at the specified coordinates.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="z">Z coordinate.</param>
        /// <param name="intensity">Storm intensity value to use.</param>
        /// <param name="force">Determines if we should set the specified <paramref name="intensity"/> even if it's the same profile already in place.</param>
        public void SetStormIntensity(int x, int z, float intensity, bool force = false)
        {
            // Coordinates outside 0..4 are ignored silently.
            if (x < 0 || z < 0 || x >= CellCount || z >= CellCount)
                return;

            // Intensities within 0.01 of the stored value count as unchanged. This avoids a
            // profile lookup and a transition restart on tiny fluctuations.
            if (Grid[x, z] != null && MathUtils.FloatEquals(intensity, Grid[x, z].StormIntensity, 0.01f))
                return;

            // Maps the intensity to a profile through the global weather dictionary, using each
            // profile's minimum storm intensity.
            var profile = GameManager.Instance.WeatherProfiles.WeatherDictionary.GetProfileByStormIntensity(intensity);

            if (Grid[x, z] == null)
            {
                // A new cell gets force = true. The cell is constructed with the same profile, so
                // without force the Id check would skip it and no update would be flagged.
                Grid[x, z] = new WeatherProfileGridCell(profile, intensity);
                SetProfile(x, z, profile, true);
            }
            else
            {
                // For an existing cell the intensity is updated even when the resulting profile is
                // the same. In that case SetProfile returns early and no transition starts.
                var storm = Grid[x, z];
                storm.StormIntensity = intensity;
                SetProfile(x, z, profile, force);
            }
        }

        /// <summary>
        /// Returns the profile Id and storm intensity of a cell, or "N/A" and 0 when the
        /// coordinates are out of range. Cells inside the range are assumed to be non-null.
        /// </summary>
        public (string id, float intensity) GetWeatherProfileAndIntensity(int x, int z)
        {
            if (x < 0 || z < 0 || x >= CellCount || z >= CellCount)
                return ("N/A", 0f);

            return (Grid[x, z].Profile?.Id ?? "N/A", Grid[x, z].StormIntensity);
        }

        /// <summary>
        /// Updates the profile transition factor if required.
        /// Also updates the average profile via <see cref="CalculateAverageProfile"/> and transitions the current profile to the calculated average.
        /// </summary>
        /// <param name="transitionRate">The time over which to transition the weather profile.</param>
        /// <param name="updateFromStorm">Determines if we should update the grid cells from the storm intensities around the camera.</param>
        /// <returns>
        /// <see langword="true"/> if a transition was applied; <see langword="false"/> otherwise (<see cref="TransitionToAverage"/> returned <see langword="false"/>).
        /// </returns>
        public bool Update(float transitionRate, bool updateFromStorm)
        {
            // The storm refresh is itself throttled to once every StormUpdateRate seconds, so
            // calling this every frame is expected.
            if (updateFromStorm)
                UpdateGridForStorm();
            
            // Does nothing unless a cell changed. Otherwise it snapshots the current profile into
            // PreviousProfile and rebuilds the target.
            CalculateAverageProfile();
            // HasUpdated reflects only this call: true when a transition step was applied, false
            // when none was needed.
            HasUpdated = TransitionToAverage(transitionRate);
            return HasUpdated;
        }

        /// <summary>
        /// Samples the storm intensity at each cell position around the camera and updates each
        /// cell's profile to match.
        /// </summary>
        private void UpdateGridForStorm()
        {
            var camera = CameraUtils.GetPrimaryCamera();
            // LastStormUpdate starts at -StormUpdateRate, so the first call at time 0 already
            // passes this check.
            var time = Time.time - LastStormUpdate;
            if (camera == null || time < StormUpdateRate)
                return;

            // The timestamp is set before sampling, so a throttle window is consumed even if the
            // sampling loop makes no changes.
            LastStormUpdate = Time.time;
            // Half the grid span minus half a cell: 2 × 512. This offsets the origin two cells
            // back so the camera falls in the middle cell (index 2).
            var regionUnits = 1024;
            // Example: a camera at x = 1300 gives 1300 − 1024 = 276, which rounds down to 0. The
            // cells then start at 0, 512, 1024, 1536, 2048, and the camera sits in cell 2. The
            // signed rounding keeps negative positions rounding downward as well.
            var x = MathUtils.RoundDownToNearestSigned((int)camera.transform.position.x - regionUnits,  CellDimension);
            var z = MathUtils.RoundDownToNearestSigned((int)camera.transform.position.z - regionUnits, CellDimension);
            for (var i = 0; i < CellCount; ++i)
            {
                for (var j = 0; j < CellCount; ++j)
                {
                    // j steps along x and i along z, matching SetStormIntensity(x, z). Each cell
                    // is sampled at its minimum corner.
                    var x2 = x + (j * CellDimension);
                    var z2 = z + (i * CellDimension);
                    var stormIntensity = Manager.Storm.GetStormIntensity(x2, z2);
                    SetStormIntensity(j, i, stormIntensity);
                }
            }
        }

        // --------------------------------------------------------------
        // Implementation

        /// <summary>
        /// Calculates average of all profiles in the <see cref="Grid"/> into the target profile, if the average is out of date.
        /// The current profile is first copied into <see cref="PreviousProfile"/>.
        /// </summary>
        private void CalculateAverageProfile()
        {
            if (!IsAverageOutOfDate)
                return;

            // The flag is cleared first, so the average is rebuilt only once per batch of cell
            // changes.
            IsAverageOutOfDate = false;

            // The snapshot becomes the start point of the new fade. If a fade was part-way
            // through, it continues from the blended state, with no jump.
            CurrentProfile.CopyInto(PreviousProfile);
            // The target must be reset before the sums, because the Mix methods accumulate into it
            // and would otherwise add on top of the old average.
            TargetProfile.Reset();
            MixAverageLight();
            MixAverageSky();
            MixAverageWind();
            MixAverageClouds();
            MixAverageFog();
            MixAveragePrecipitation();
            MixAverageWater();
        }

        private void MixAverageLight()
        {
            // Colors are combined with Mix, while scalars are summed and scaled by 1/25 below.
            // Every cell is assumed to be non-null with a Profile.
            foreach (var weatherProfile in Grid)
            {
                TargetProfile.Light.AmbientColor = TargetProfile.Light.AmbientColor.Mix(weatherProfile.Profile.Light.AmbientColor);
                TargetProfile.Light.SunSurfaceColor = TargetProfile.Light.SunSurfaceColor.Mix(weatherProfile.Profile.Light.SunSurfaceColor);
                TargetProfile.Light.SunLightColor = TargetProfile.Light.SunLightColor.Mix(weatherProfile.Profile.Light.SunLightColor);
                TargetProfile.Light.SunLightHorizonIntensity += weatherProfile.Profile.Light.SunLightHorizonIntensity;
                TargetProfile.Light.SunLightZenithIntensity += weatherProfile.Profile.Light.SunLightZenithIntensity;
                TargetProfile.Light.MoonSurfaceColor = TargetProfile.Light.MoonSurfaceColor.Mix(weatherProfile.Profile.Light.MoonSurfaceColor);
                TargetProfile.Light.MoonLightColor = TargetProfile.Light.MoonLightColor.Mix(weatherProfile.Profile.Light.MoonLightColor);
                TargetProfile.Light.MoonLightHorizonIntensity += weatherProfile.Profile.Light.MoonLightHorizonIntensity;
                TargetProfile.Light.MoonLightZenithIntensity += weatherProfile.Profile.Light.MoonLightZenithIntensity;
            }
            
            // Converts the summed scalars to their average; for example, 25 cells of intensity 2
            // sum to 50, then 50 × 0.04 = 2.
            TargetProfile.Light.SunLightHorizonIntensity *= OneOverCellCount;
            TargetProfile.Light.SunLightZenithIntensity *= OneOverCellCount;
            TargetProfile.Light.MoonLightHorizonIntensity *= OneOverCellCount;
            TargetProfile.Light.MoonLightZenithIntensity *= OneOverCellCount;
        }

        private void MixAverageSky()
        {
            // The sky has only colors, so no division step is needed.
            foreach (var weatherProfile in Grid)
            {
                TargetProfile.Sky.HorizonColor = TargetProfile.Sky.HorizonColor.Mix(weatherProfile.Profile.Sky.HorizonColor);
                TargetProfile.Sky.SkyColor = TargetProfile.Sky.SkyColor.Mix(weatherProfile.Profile.Sky.SkyColor);
            }
        }

        private void MixAverageWind()
        {
            foreach (var weatherProfile in Grid)
            {
                // Speed and Strength are averaged. TrailColor is combined with Mix.
                TargetProfile.Wind.Speed += weatherProfile.Profile.Wind.Speed;
                TargetProfile.Wind.Strength += weatherProfile.Profile.Wind.Strength;
                TargetProfile.Wind.TrailColor = TargetProfile.Wind.TrailColor.Mix(weatherProfile.Profile.Wind.TrailColor);
            }
            
            TargetProfile.Wind.Speed *= OneOverCellCount;
            TargetProfile.Wind.Strength *= OneOverCellCount;
        }
        
        private void MixAverageClouds()
        {
            foreach (var weatherProfile in Grid)
            {
                // Coverage is averaged. The two colors are combined with Mix.
                TargetProfile.Clouds.Coverage += weatherProfile.Profile.Clouds.Coverage;
                TargetProfile.Clouds.BottomColor = TargetProfile.Clouds.BottomColor.Mix(weatherProfile.Profile.Clouds.BottomColor);
                TargetProfile.Clouds.TopColor = TargetProfile.Clouds.TopColor.Mix(weatherProfile.Profile.Clouds.TopColor);
            }
            
            TargetProfile.Clouds.Coverage *= OneOverCellCount;
        }

        private void MixAverageFog()
        {
            foreach (var weatherProfile in Grid)
            {
                // DirectionalWorld and DirectionalSkybox colors below are summed and scaled with
                // the scalars instead of going through Mix, because Color supports + and *
                // directly.
                TargetProfile.Fog.Intensity += weatherProfile.Profile.Fog.Intensity;
                TargetProfile.Fog.DistanceStart += weatherProfile.Profile.Fog.DistanceStart;
                TargetProfile.Fog.DistanceEnd += weatherProfile.Profile.Fog.DistanceEnd;
                TargetProfile.Fog.DistanceFallOff += weatherProfile.Profile.Fog.DistanceFallOff;
                TargetProfile.Fog.HeightStart += weatherProfile.Profile.Fog.HeightStart;
                TargetProfile.Fog.HeightEnd += weatherProfile.Profile.Fog.HeightEnd;
                TargetProfile.Fog.HeightFallOff += weatherProfile.Profile.Fog.HeightFallOff;
                TargetProfile.Fog.StartColor = TargetProfile.Fog.StartColor.Mix(weatherProfile.Profile.Fog.StartColor);
                TargetProfile.Fog.EndColor = TargetProfile.Fog.EndColor.Mix(weatherProfile.Profile.Fog.EndColor);
                TargetProfile.Fog.EndContribution += weatherProfile.Profile.Fog.EndContribution;
                // The curve is combined through its own Mix.
                TargetProfile.Fog.SkyboxIntensityCurve = TargetProfile.Fog.SkyboxIntensityCurve.Mix(weatherProfile.Profile.Fog.SkyboxIntensityCurve);
                TargetProfile.Fog.SkyboxIntensity += weatherProfile.Profile.Fog.SkyboxIntensity;
                TargetProfile.Fog.SkyboxCoverage += weatherProfile.Profile.Fog.SkyboxCoverage;
                TargetProfile.Fog.SkyboxFallOff += weatherProfile.Profile.Fog.SkyboxFallOff;
                TargetProfile.Fog.SkyboxColor = TargetProfile.Fog.SkyboxColor.Mix(weatherProfile.Profile.Fog.SkyboxColor);
                TargetProfile.Fog.DirectionalIntensity += weatherProfile.Profile.Fog.DirectionalIntensity;
                TargetProfile.Fog.DirectionalFallOff += weatherProfile.Profile.Fog.DirectionalFallOff;
                TargetProfile.Fog.DirectionalWorldStartColor += weatherProfile.Profile.Fog.DirectionalWorldStartColor;
                TargetProfile.Fog.DirectionalWorldEndColor += weatherProfile.Profile.Fog.DirectionalWorldEndColor;
                TargetProfile.Fog.DirectionalSkyboxStartColor += weatherProfile.Profile.Fog.DirectionalSkyboxStartColor;
                TargetProfile.Fog.DirectionalSkyboxEndColor += weatherProfile.Profile.Fog.DirectionalSkyboxEndColor;
                TargetProfile.Fog.NoiseIntensity += weatherProfile.Profile.Fog.NoiseIntensity;
                TargetProfile.Fog.NoiseSpeed += weatherProfile.Profile.Fog.NoiseSpeed;
                TargetProfile.Fog.NoiseTiling += weatherProfile.Profile.Fog.NoiseTiling;
            }

            TargetProfile.Fog.Intensity *= OneOverCellCount;
            TargetProfile.Fog.DistanceStart *= OneOverCellCount;
            TargetProfile.Fog.DistanceEnd *= OneOverCellCount;
            TargetProfile.Fog.DistanceFallOff *= OneOverCellCount;
            TargetProfile.Fog.HeightStart *= OneOverCellCount;
            TargetProfile.Fog.HeightEnd *= OneOverCellCount;
            TargetProfile.Fog.HeightFallOff *= OneOverCellCount;
            TargetProfile.Fog.EndContribution *= OneOverCellCount;
            TargetProfile.Fog.SkyboxIntensity *= OneOverCellCount;
            TargetProfile.Fog.SkyboxCoverage *= OneOverCellCount;
            TargetProfile.Fog.SkyboxFallOff *= OneOverCellCount;
            TargetProfile.Fog.DirectionalIntensity *= OneOverCellCount;
            TargetProfile.Fog.DirectionalFallOff *= OneOverCellCount;
            TargetProfile.Fog.DirectionalWorldStartColor *= OneOverCellCount;
            TargetProfile.Fog.DirectionalWorldEndColor *= OneOverCellCount;
            TargetProfile.Fog.DirectionalSkyboxStartColor *= OneOverCellCount;
            TargetProfile.Fog.DirectionalSkyboxEndColor *= OneOverCellCount;
            TargetProfile.Fog.NoiseIntensity *= OneOverCellCount;
            TargetProfile.Fog.NoiseSpeed *= OneOverCellCount;
            TargetProfile.Fog.NoiseTiling *= OneOverCellCount;

            // Clamping applies only after averaging. These five values are kept within 0..1 even
            // if source profiles exceed it.
            TargetProfile.Fog.Intensity = Mathf.Clamp01(TargetProfile.Fog.Intensity);
            TargetProfile.Fog.SkyboxIntensity = Mathf.Clamp01(TargetProfile.Fog.SkyboxIntensity);
            TargetProfile.Fog.SkyboxCoverage = Mathf.Clamp01(TargetProfile.Fog.SkyboxCoverage);
            TargetProfile.Fog.DirectionalIntensity = Mathf.Clamp01(TargetProfile.Fog.DirectionalIntensity);
            TargetProfile.Fog.NoiseIntensity = Mathf.Clamp01(TargetProfile.Fog.NoiseIntensity);
        }

        private void MixAveragePrecipitation()
        {
            // All four precipitation values are plain scalar averages.
            foreach (var weatherProfile in Grid)
            {
                TargetProfile.Precipitation.RainIntensity += weatherProfile.Profile.Precipitation.RainIntensity;
                TargetProfile.Precipitation.RainMaxAngle += weatherProfile.Profile.Precipitation.RainMaxAngle;
                TargetProfile.Precipitation.ThunderFrequency += weatherProfile.Profile.Precipitation.ThunderFrequency;
                TargetProfile.Precipitation.ThunderIntensity += weatherProfile.Profile.Precipitation.ThunderIntensity;
            }
            
            TargetProfile.Precipitation.RainIntensity *= OneOverCellCount;
            TargetProfile.Precipitation.RainMaxAngle *= OneOverCellCount;
            TargetProfile.Precipitation.ThunderFrequency *= OneOverCellCount;
            TargetProfile.Precipitation.ThunderIntensity *= OneOverCellCount;
        }

        private void MixAverageWater()
        {
            // Water colors are combined with Mix. Wave height and distance are averaged.
            foreach (var weatherProfile in Grid)
            {
                TargetProfile.Water.ShallowColor = TargetProfile.Water.ShallowColor.Mix(weatherProfile.Profile.Water.ShallowColor);
                TargetProfile.Water.DeepColor = TargetProfile.Water.DeepColor.Mix(weatherProfile.Profile.Water.DeepColor);
                TargetProfile.Water.WaveHeight += weatherProfile.Profile.Water.WaveHeight;
                TargetProfile.Water.WaveDistance += weatherProfile.Profile.Water.WaveDistance;
            }
            
            TargetProfile.Water.WaveHeight *= OneOverCellCount;
            TargetProfile.Water.WaveDistance *= OneOverCellCount;
        }
        
        /// <summary>
        /// Ensures the weather grid is up to date.
        /// </summary>
        public void ForceTransition()
        {
            // A zero transition rate gives progress 1. The fade completes immediately and
            // RequiresUpdate is cleared. The storm sampling is skipped.
            Update(0, false);
        }

        /// <summary>
        /// Transitions the <see cref="CurrentProfile"/> to the provided target profile.
        /// </summary>
        /// <param name="transitionRate">The factor by which to transition the weather profile.</param>
        /// <returns><see langword="true"/> if transition was made; <see langword="false"/> if no transition was required.</returns>
        private bool TransitionToAverage(float transitionRate)
        {
            // Returns early when no cell changed since the last completed fade.
            if (!RequiresUpdate)
                return false;

            // Progress is the time since the last cell change divided by the rate, clamped to
            // 0..1. Example: with a rate of 4 s, 1 s after a change gives 0.25. A rate of 0 or
            // less snaps to the target.
            var progress = transitionRate > 0f ? Mathf.Clamp01((Time.time - LastUpdate) / transitionRate) : 1f;
            TransitionLight(progress);
            TransitionSky(progress);
            TransitionWind(progress);
            TransitionClouds(progress);
            TransitionFog(progress);
            TransitionPrecipitation(progress);
            TransitionWater(progress);

            // The flag is cleared only once the fade reaches the target. Until then every Update
            // call keeps blending.
            if (progress >= 1f)
                RequiresUpdate = false;

            // Returns true even on the step that reaches progress 1, so callers still apply the
            // final values.
            return true;

        }

        /// <summary>
        /// Each transition sets Current from Previous toward Target at progress. Because Previous
        /// is fixed until the next recalculation, progress is absolute, not incremental.
        /// </summary>
        private void TransitionLight(float progress)
        {
            CurrentProfile.Light.AmbientColor = PreviousProfile.Light.AmbientColor.Mix(TargetProfile.Light.AmbientColor, progress);
            CurrentProfile.Light.SunSurfaceColor = PreviousProfile.Light.SunSurfaceColor.Mix(TargetProfile.Light.SunSurfaceColor, progress);
            CurrentProfile.Light.SunLightColor = PreviousProfile.Light.SunLightColor.Mix(TargetProfile.Light.SunLightColor, progress);
            CurrentProfile.Light.SunLightHorizonIntensity = Mathf.Lerp(PreviousProfile.Light.SunLightHorizonIntensity, TargetProfile.Light.SunLightHorizonIntensity, progress);
            CurrentProfile.Light.SunLightZenithIntensity = Mathf.Lerp(PreviousProfile.Light.SunLightZenithIntensity, TargetProfile.Light.SunLightZenithIntensity, progress);
            CurrentProfile.Light.MoonSurfaceColor = PreviousProfile.Light.MoonSurfaceColor.Mix(TargetProfile.Light.MoonSurfaceColor, progress);
            CurrentProfile.Light.MoonLightColor = PreviousProfile.Light.MoonLightColor.Mix(TargetProfile.Light.MoonLightColor, progress);
            CurrentProfile.Light.MoonLightHorizonIntensity = Mathf.Lerp(PreviousProfile.Light.MoonLightHorizonIntensity, TargetProfile.Light.MoonLightHorizonIntensity, progress);
            CurrentProfile.Light.MoonLightZenithIntensity = Mathf.Lerp(PreviousProfile.Light.MoonLightZenithIntensity, TargetProfile.Light.MoonLightZenithIntensity, progress);
        }

        private void TransitionSky(float progress)
        {
            CurrentProfile.Sky.HorizonColor = PreviousProfile.Sky.HorizonColor.Mix(TargetProfile.Sky.HorizonColor, progress);
            CurrentProfile.Sky.SkyColor = PreviousProfile.Sky.SkyColor.Mix(TargetProfile.Sky.SkyColor, progress);
        }

        private void TransitionWind(float progress)
        {
            CurrentProfile.Wind.Speed = Mathf.Lerp(PreviousProfile.Wind.Speed, TargetProfile.Wind.Speed, progress);
            CurrentProfile.Wind.Strength = Mathf.Lerp(PreviousProfile.Wind.Strength, TargetProfile.Wind.Strength, progress);
            CurrentProfile.Wind.TrailColor = PreviousProfile.Wind.TrailColor.Mix(TargetProfile.Wind.TrailColor, progress);
        }

        private void TransitionClouds(float progress)
        {
            CurrentProfile.Clouds.Coverage = Mathf.Lerp(PreviousProfile.Clouds.Coverage, TargetProfile.Clouds.Coverage, progress);
            CurrentProfile.Clouds.BottomColor = PreviousProfile.Clouds.BottomColor.Mix(TargetProfile.Clouds.BottomColor, progress);
            CurrentProfile.Clouds.TopColor = PreviousProfile.Clouds.TopColor.Mix(TargetProfile.Clouds.TopColor, progress);
        }

        private void TransitionFog(float progress)
        {
            CurrentProfile.Fog.Intensity = Mathf.Lerp(PreviousProfile.Fog.Intensity, TargetProfile.Fog.Intensity, progress);
            CurrentProfile.Fog.DistanceStart = Mathf.Lerp(PreviousProfile.Fog.DistanceStart, TargetProfile.Fog.DistanceStart, progress);
            CurrentProfile.Fog.DistanceEnd = Mathf.Lerp(PreviousProfile.Fog.DistanceEnd, TargetProfile.Fog.DistanceEnd, progress);
            CurrentProfile.Fog.DistanceFallOff = Mathf.Lerp(PreviousProfile.Fog.DistanceFallOff, TargetProfile.Fog.DistanceFallOff, progress);
            CurrentProfile.Fog.HeightStart = Mathf.Lerp(PreviousProfile.Fog.HeightStart, TargetProfile.Fog.HeightStart, progress);
            CurrentProfile.Fog.HeightEnd = Mathf.Lerp(PreviousProfile.Fog.HeightEnd, TargetProfile.Fog.HeightEnd, progress);
            CurrentProfile.Fog.HeightFallOff = Mathf.Lerp(PreviousProfile.Fog.HeightFallOff, TargetProfile.Fog.HeightFallOff, progress);
            CurrentProfile.Fog.StartColor = PreviousProfile.Fog.StartColor.Mix(TargetProfile.Fog.StartColor, progress);
            CurrentProfile.Fog.EndColor = PreviousProfile.Fog.EndColor.Mix(TargetProfile.Fog.EndColor, progress);
            CurrentProfile.Fog.EndContribution = Mathf.Lerp(PreviousProfile.Fog.EndContribution, TargetProfile.Fog.EndContribution, progress);
            // The curve blends from PreviousProfile, as the other fields do.
            CurrentProfile.Fog.SkyboxIntensityCurve = PreviousProfile.Fog.SkyboxIntensityCurve.Mix(TargetProfile.Fog.SkyboxIntensityCurve, progress);
            CurrentProfile.Fog.SkyboxIntensity = Mathf.Lerp(PreviousProfile.Fog.SkyboxIntensity, TargetProfile.Fog.SkyboxIntensity, progress);
            CurrentProfile.Fog.SkyboxCoverage = Mathf.Lerp(PreviousProfile.Fog.SkyboxCoverage, TargetProfile.Fog.SkyboxCoverage, progress);
            CurrentProfile.Fog.SkyboxFallOff = Mathf.Lerp(PreviousProfile.Fog.SkyboxFallOff, TargetProfile.Fog.SkyboxFallOff, progress);
            CurrentProfile.Fog.SkyboxColor = PreviousProfile.Fog.SkyboxColor.Mix(TargetProfile.Fog.SkyboxColor, progress);
            CurrentProfile.Fog.DirectionalIntensity = Mathf.Lerp(PreviousProfile.Fog.DirectionalIntensity, TargetProfile.Fog.DirectionalIntensity, progress);
            CurrentProfile.Fog.DirectionalFallOff = Mathf.Lerp(PreviousProfile.Fog.DirectionalFallOff, TargetProfile.Fog.DirectionalFallOff, progress);
            // Directional fog colors use Color.Lerp, while the other colors use Mix.
            CurrentProfile.Fog.DirectionalWorldStartColor = Color.Lerp(PreviousProfile.Fog.DirectionalWorldStartColor, TargetProfile.Fog.DirectionalWorldStartColor, progress);
            CurrentProfile.Fog.DirectionalWorldEndColor = Color.Lerp(PreviousProfile.Fog.DirectionalWorldEndColor, TargetProfile.Fog.DirectionalWorldEndColor, progress);
            CurrentProfile.Fog.DirectionalSkyboxStartColor = Color.Lerp(PreviousProfile.Fog.DirectionalSkyboxStartColor, TargetProfile.Fog.DirectionalSkyboxStartColor, progress);
            CurrentProfile.Fog.DirectionalSkyboxEndColor = Color.Lerp(PreviousProfile.Fog.DirectionalSkyboxEndColor, TargetProfile.Fog.DirectionalSkyboxEndColor, progress);
            CurrentProfile.Fog.NoiseIntensity = Mathf.Lerp(PreviousProfile.Fog.NoiseIntensity, TargetProfile.Fog.NoiseIntensity, progress);
            CurrentProfile.Fog.NoiseSpeed = Mathf.Lerp(PreviousProfile.Fog.NoiseSpeed, TargetProfile.Fog.NoiseSpeed, progress);
            CurrentProfile.Fog.NoiseTiling = Mathf.Lerp(PreviousProfile.Fog.NoiseTiling, TargetProfile.Fog.NoiseTiling, progress);
        }

        private void TransitionPrecipitation(float progress)
        {
            CurrentProfile.Precipitation.RainIntensity = Mathf.Lerp(PreviousProfile.Precipitation.RainIntensity, TargetProfile.Precipitation.RainIntensity, progress);
            CurrentProfile.Precipitation.RainMaxAngle = Mathf.Lerp(PreviousProfile.Precipitation.RainMaxAngle, TargetProfile.Precipitation.RainMaxAngle, progress);
            CurrentProfile.Precipitation.ThunderFrequency = Mathf.Lerp(PreviousProfile.Precipitation.ThunderFrequency, TargetProfile.Precipitation.ThunderFrequency, progress);
            CurrentProfile.Precipitation.ThunderIntensity = Mathf.Lerp(PreviousProfile.Precipitation.ThunderIntensity, TargetProfile.Precipitation.ThunderIntensity, progress);
        }

        private void TransitionWater(float progress)
        {
            CurrentProfile.Water.ShallowColor = PreviousProfile.Water.ShallowColor.Mix(TargetProfile.Water.ShallowColor, progress);
            CurrentProfile.Water.DeepColor = PreviousProfile.Water.DeepColor.Mix(TargetProfile.Water.DeepColor, progress);
            CurrentProfile.Water.WaveHeight = Mathf.Lerp(PreviousProfile.Water.WaveHeight, TargetProfile.Water.WaveHeight, progress);
            CurrentProfile.Water.WaveDistance = Mathf.Lerp(PreviousProfile.Water.WaveDistance, TargetProfile.Water.WaveDistance, progress);
        }
    }

    /// <summary>
    /// Represents a cell within the weather profile grid.
    /// </summary>
    public sealed class WeatherProfileGridCell
    {
        /// <summary>
        /// Weather profile at this cell.
        /// </summary>
        public WeatherProfile Profile;
        /// <summary>
        /// The storm intensity at this cell.
        /// </summary>
        public float StormIntensity;
        
        /// <summary>
        /// Initializes a new instance of the <see cref="WeatherProfileGridCell"/> class.
        /// </summary>
        /// <param name="profile">Profile to use.</param>
        /// <param name="stormIntensity">Storm intensity used to derive this profile.</param>
        public WeatherProfileGridCell(WeatherProfile profile, float stormIntensity = default)
        {
            // The storm intensity defaults to 0 when a cell is created from a profile alone.
            Profile = profile;
            StormIntensity = stormIntensity;
        }
    }
}
