/*
 * Scene behaviour that owns the local weather state. On the first FixedUpdate after the scene is
 * ready it creates Current, Previous and Target profile components seeded from DefaultProfileId.
 * It then builds the WeatherProfileGrid from them and a storm tracker configured from the
 * volumetric cloud material. Each later FixedUpdate advances the grid at TransitionRate, updates
 * precipitation from wind and the local profile, and samples storm intensity at the player. A
 * global override can push one profile into every grid cell, either looked up by
 * GlobalWeatherProfileId or taken from a separate instance.
 */
using System.Collections.Generic;
using IXNOREN.Utils;

using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.General.Rendering;
using RenderFeature = IXNOREN.General.Rendering.RenderFeature;

namespace IXNOREN.World
{
    /// <summary>
    /// Backed by uint.
    /// </summary>
    public enum ActiveWeatherProfile : uint
    {
        Local,
        Global,
        None,
    }

    public sealed class WeatherManager : IXNORENSceneBehaviour
    {
        public EnvironmentalControls Environment => this.ParentScene.Environment;

        public float TransitionRate = 10f;

        [OdinSerialize] public PrecipitationManager Precipitation = new();

        public bool Ready { get; private set; }

        /* ======================================================================== */
        /* ==================================================== Private Implementation */

        #region "Private Implementation"

        private static List<string> AllWeatherProfileIds => Utils.EditorAddressableList.WeatherProfileIds;
        /// <summary>
        /// True until the editor addressable list contains profile ids.
        /// </summary>
        private static bool WeatherProfileIdsNotLoaded => WeatherManager.AllWeatherProfileIds.Count == 0;

        /// <summary>
        /// Before MakeReady has run there is no grid to copy from, so this returns. The first call
        /// creates the override instance and later calls copy into it.
        /// </summary>
        private void CopyInstanceFromCurrent()
        {
            if (!this.Ready)
                return;

            if (this.GlobalWeatherProfileInstance == null)
            {
                // Passing this GameObject puts the override profile component on the manager
                // itself, not on a hidden child.
                this.GlobalWeatherProfileInstance = this.CreateProfile("Override", this.Local, this.gameObject);
                return;
            }

            this.Local.CopyInto(this.GlobalWeatherProfileInstance);
        }

        /// <summary>
        /// An unknown id leaves the override instance as it is.
        /// </summary>
        private void CopyInstanceFromOverrideID()
        {
            WeatherProfile profile = Systems.WeatherProfiles.WeatherDictionary.GetProfile(this.GlobalWeatherProfileId);

            if (profile == null)
                return;

            if (this.GlobalWeatherProfileInstance == null)
            {
                this.GlobalWeatherProfileInstance = this.CreateProfile("Override", profile, this.gameObject);
                return;
            }

            profile.CopyInto(this.GlobalWeatherProfileInstance);
        }

        private void UpdateGlobalWeather()
        {
            // When both flags are set, UseOverrideId is checked first and wins.
            if (!this.EnableGlobalOverride)
                return;

            if (this.UseOverrideId)
                this.LocalWeatherGrid.SetAllProfiles(Systems.WeatherProfiles.WeatherDictionary.GetProfile(this.GlobalWeatherProfileId), false);

            else if (this.UseOverrideInstance)
                this.LocalWeatherGrid.SetAllProfiles(this.GlobalWeatherProfileInstance, true);
        }

        #endregion "Private Implementation"

        /* ======================================================================== */
        /* ==================================================== Profiles */

        #region "Profiles"

        public bool EnableGlobalOverride;

        public string DefaultProfileId;
        public string GlobalWeatherProfileId;

        public bool UseOverrideId = true;

        public bool UseOverrideInstance;

        /// <summary>
        /// Created on first copy by the CopyInstanceFrom methods if it has not been assigned.
        /// </summary>
        [OdinSerialize] public WeatherProfile GlobalWeatherProfileInstance;

        #endregion "Profiles"

        /* ======================================================================== */
        /* ==================================================== Local Environment */

        #region "Local Environment"

        public WeatherProfile Local => this.LocalWeatherGrid.CurrentProfile;

        /// <summary>
        /// Refreshed every FixedUpdate from the player's x and z position.
        /// </summary>
        public float LocalStormIntensity { get; private set; }

        public bool LocalUpdated => this.LocalWeatherGrid.HasUpdated;

        #endregion "Local Environment"

        /* ======================================================================== */
        /* ==================================================== Grid Tracking */

        #region "Grid Tracking"

        public WeatherProfileGrid LocalWeatherGrid { get; private set; }

        public StormTracker9000 Storm { get; private set; }

        #endregion "Grid Tracking"

        /* ======================================================================== */
        private void FixedUpdate()
        {
            // Nothing runs until the scene reports ready, and readiness is set up on the first
            // call after that.
            if (!this.SceneReady())
                return;

            this.MakeReady();
            // The grid's second argument is true only when no global override is enabled.
            this.LocalWeatherGrid.Update(this.TransitionRate, !this.EnableGlobalOverride);
            this.Precipitation.Update(this.ParentScene.Environment.Wind, this.Local);
            // Depends on MakeReady having created Storm earlier in this same call.
            this.LocalStormIntensity = this.Storm.GetStormIntensity(Systems.PlayerData.PlayerGo.transform.position);
        }

        private void MakeReady()
        {
            if (this.Ready)
                return;

            // Set first, so later FixedUpdate calls return at the check above.
            this.Ready = true;

            WeatherProfile sample = Systems.WeatherProfiles.WeatherDictionary.GetProfile(this.DefaultProfileId);
            // Three separate components are seeded from the same sample. If the id is not found,
            // the copy is skipped and each keeps its component defaults.
            WeatherProfile current = this.CreateProfile("Current", sample);
            WeatherProfile previous = this.CreateProfile("Previous", sample);
            WeatherProfile target = this.CreateProfile("Target", sample);

            this.LocalWeatherGrid = new WeatherProfileGrid(this, current, previous, target);

            InstantiateStormTracker();
        }

        private void InstantiateStormTracker()
        {
            Material stormCloudMaterial = RenderFeature.VolumetricCloudPass.CloudMaterialPrefab;

            if (stormCloudMaterial == null)
            {
                // Fallback settings used when the cloud material cannot be found. The centre is
                // always 16384, in both branches.
                this.Storm = new StormTracker9000(center: 16384f, spinRate: 0.01f, bandWidth: 0.125f, intensityWidth: 4f, intensityFade: 4f, centerSize: 10000f, centerFade: 10000f);
                Logger.Error("Failed to retrieve cloud material prefab from Volumetric Cloud Pass. Reverting to default options.");
                return;
            }

            Vector4 stormBandSettings = stormCloudMaterial.GetVector("_StormBandProperties");
            Vector4 stormCenterSettings = stormCloudMaterial.GetVector("_StormCenterProperties");
            // Band vector x, y, z and w map to spin rate, band width, intensity width and
            // intensity fade. Centre vector x and y map to centre size and fade.
            this.Storm = new StormTracker9000(center: 16384f, spinRate: stormBandSettings.x, bandWidth: stormBandSettings.y, intensityWidth: stormBandSettings.z, intensityFade: stormBandSettings.w, centerSize: stormCenterSettings.x, centerFade: stormCenterSettings.y);
        }

        /// <summary>
        /// Without a GameObject, a new inactive child of this manager is created to hold the
        /// profile.
        /// </summary>
        private WeatherProfile CreateProfile(string name, WeatherProfile defaultValues, GameObject go = null)
        {
            if (go == null)
            {
                go = new GameObject("Weather Profile - " + name);
                go.transform.parent = this.transform;
                go.SetActive(false);
            }

            WeatherProfile profile = go.AddComponent<WeatherProfile>();
            profile.Id = name;

            // A null defaultValues leaves the new component with its own defaults.
            defaultValues?.CopyInto(profile);

            return profile;
        }

        private static List<string> AllAudioIds => Utils.EditorAddressableList.AudioIds;
        /// <summary>
        /// True until the editor addressable list contains audio ids.
        /// </summary>
        private static bool AudioIdsNotLoaded => WeatherManager.AllAudioIds.Count == 0;

        /// <summary>
        /// Audio ids stored as strings.
        /// </summary>
        public string WindAudioSource;
        public string RainAudioSource;
        public string ThunderAudioSource;
    }
}
