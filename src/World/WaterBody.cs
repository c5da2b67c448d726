/*
 * Abstract base for a rendered water surface that keeps CPU wave values matched with its own
 * material. In Start it may become the global dev override, subscribes to option changes, and
 * registers with the scene's WaterManager. It then gives the renderer a private copy of the water
 * material and reads the wave values back from it. While weather is ready, Update pushes local
 * weather water settings into that material and copies wave height and distance back for CPU wave
 * sampling. Subclasses decide what counts as in the water and how far a point is from it, and
 * OnDestroy undoes the subscription and registration.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Game;
using IXNOREN.General.Rendering;
using RenderFeature = IXNOREN.General.Rendering.RenderFeature;

namespace IXNOREN.World
{
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(TransparentDepthRenderer))]
    public abstract class WaterBody : IXNORENBehaviour
    {
        public enum WaterPositionStatus
        {
            AboveWaterSurface,  // Above the water surface
            BelowWaterSurface,  // Below the water surface
            InsideWaterSurface  // Within the water volume
        }
        /// <summary>
        /// A per-body copy made in Start, so writes from this body do not change
        /// SharedWaterMaterial. It is null until Start runs.
        /// </summary>
        public Material WaterMaterialInstance { get; private set; }
        /// <summary>
        /// If left unassigned, Start copies the renderer's current material instead.
        /// </summary>
        public Material SharedWaterMaterial;

        /// <summary>
        /// When set, Start stores this body in WaterManager.GlobalDevOverrideBody, and
        /// GetClosestWaterBodySafe then returns it for every position.
        /// </summary>
        public bool IsGlobalDebugOverride;
        public bool InfluencedByWeather = true;
        public float WaterDensity = 1000;
        protected MeshRenderer MeshRenderer { get; private set; }
        public float WaveHeight { get; private set; }
        public float WaveSpeed { get; private set; }
        public float WaveSteepness { get; private set; }
        public Vector4 WaveDirection { get; private set; }
        public float WaveDistance { get; private set; }
        public int WaveCount { get; private set; }
        private bool HasSetWaterMask;

        /// <summary>
        /// Returns true when the position lies in this body and outputs depth and world-space wave
        /// height. WaterManager stops at the first body that answers true.
        /// </summary>
        public abstract bool IsPositionInWater(Vector3 position, out float depth, out float waveHeightWS);

        /// <summary>
        /// This cheaper variant is the one WaterManager.IsPositionInWaterFast calls.
        /// </summary>
        public abstract bool IsPositionInWaterFast(Vector3 position, out float depth, out float waveHeightWS);

        /// <summary>
        /// WaterManager keeps the body with the smallest result and stops once a result is within
        /// 0.0001 of zero.
        /// </summary>
        public abstract float GetDistanceToWaterbody(Vector3 positionWS);

        private void Start()
        {
            if (IsGlobalDebugOverride)
            {
                WaterManager.GlobalDevOverrideBody = this;
            }

            // Register to option events
            GameOptions.Events.OptionsUpdatedEvent += OnGraphicsOptionsUpdated;

            // Register self with WaterManager
            if (Scene?.WaterManager != null)
            {
                Scene.WaterManager.RegisterWaterBody(this);
            }

            // Setup material
            MeshRenderer = GetComponent<MeshRenderer>();
            if (SharedWaterMaterial == null)
            {
                SharedWaterMaterial = MeshRenderer.material;
            }
            // The copy must exist before SyncCpuFromGpu, which reads and writes
            // WaterMaterialInstance.
            WaterMaterialInstance = Instantiate(SharedWaterMaterial);
            MeshRenderer.material = WaterMaterialInstance;

            // Sync data from GPU to CPU
            SyncCpuFromGpu();
        }

        private void OnDestroy()
        {
            GameOptions.Events.OptionsUpdatedEvent -= OnGraphicsOptionsUpdated;

            if (Scene?.WaterManager != null)
            {
                Scene.WaterManager.UnregisterWaterBody(this);
            }
        }

        /// <summary>
        /// Sync CPU Wave data from GPU wave data, optionally re-sync settable CPU data to GPU after copy
        /// This is useful for cross-syncing from when removed and re-added to the scene or when options are updated
        /// </summary>
        private void SyncCpuFromGpu(
            float? waveHeightOverride = null, 
            float? waveSpeedOverride = null, 
            float? waveSteepnessOverride = null, 
            float? waveDistanceOverride = null, 
            Vector4? waveDirectionOverride = null, 
            int? waveCountOverride = null)
        {
            // Overrides provided, sync them first
            if (waveHeightOverride.HasValue)
            {
                WaveHeight = waveHeightOverride.Value;
                WaterMaterialInstance.SetFloat(ShaderIds.WaveHeight, WaveHeight);
            }
            else
            {
                WaveHeight = WaterMaterialInstance.GetFloat(ShaderIds.WaveHeight);
            }

            if (waveSpeedOverride.HasValue)
            {
                WaveSpeed = waveSpeedOverride.Value;
                WaterMaterialInstance.SetFloat(ShaderIds.WaveSpeed, WaveSpeed);
            }
            else
            {
                WaveSpeed = WaterMaterialInstance.GetFloat(ShaderIds.WaveSpeed);
            }

            if (waveSteepnessOverride.HasValue)
            {
                WaveSteepness = waveSteepnessOverride.Value;
                WaterMaterialInstance.SetFloat(ShaderIds.WaveSteepness, WaveSteepness);
            }
            else
            {
                WaveSteepness = WaterMaterialInstance.GetFloat(ShaderIds.WaveSteepness);
            }

            if (waveDistanceOverride.HasValue)
            {
                WaveDistance = waveDistanceOverride.Value;
                WaterMaterialInstance.SetFloat(ShaderIds.WaveDistance, WaveDistance);
            }
            else
            {
                WaveDistance = WaterMaterialInstance.GetFloat(ShaderIds.WaveDistance);
            }

            if (waveDirectionOverride.HasValue)
            {
                WaveDirection = waveDirectionOverride.Value;
                WaterMaterialInstance.SetVector(ShaderIds.WaveDirection, WaveDirection);
            }
            else
            {
                WaveDirection = WaterMaterialInstance.GetVector(ShaderIds.WaveDirection);
            }

            if (waveCountOverride.HasValue)
            {
                WaveCount = waveCountOverride.Value;
                WaterMaterialInstance.SetFloat(ShaderIds.WaveCount, WaveCount);
            }
            else
            {
                // The material keeps the count as a float, and the cast truncates, so 3.9 becomes
                // 3.
                WaveCount = (int)WaterMaterialInstance.GetFloat(ShaderIds.WaveCount);
            }

            WaterMaterialInstance.SetFloat(ShaderIds.MaxTessellationFactor, GetTesselationFactor());
            WaterMaterialInstance.SetTexture(ShaderIds.WaterWakeTexture, RenderFeature.WaterWakePass.WaterWakeRenderTexture);
        }

        /// <summary>
        /// Tessellation and the wake texture are not copied to the target material.
        /// </summary>
        public void SyncMaterialWithWaterBody(Material material)
        {
            material.SetFloat(ShaderIds.WaveHeight, WaveHeight);
            material.SetFloat(ShaderIds.WaveSpeed, WaveSpeed);
            material.SetFloat(ShaderIds.WaveSteepness, WaveSteepness);
            material.SetFloat(ShaderIds.WaveDistance, WaveDistance);
            material.SetVector(ShaderIds.WaveDirection, WaveDirection);
            material.SetFloat(ShaderIds.WaveCount, WaveCount);
        }

        /// <summary>
        /// Off, and any unlisted level, give 1; Low, Medium and High give 8, 16 and 32.
        /// </summary>
        private int GetTesselationFactor()
        {
            switch (GameOptions.Graphics.WaterResolution)
            {
                case OptionsQualityLevel.Off:
                default:
                    return 1;
                case OptionsQualityLevel.Low:
                    return 8;
                case OptionsQualityLevel.Medium:
                    return 16;
                case OptionsQualityLevel.High:
                    return 32;
            }
        }

        /// <summary>
        /// Only a WaterResolution change causes a resync. The resync re-reads every wave value and
        /// rewrites the tessellation factor.
        /// </summary>
        private void OnGraphicsOptionsUpdated(HashSet<OptionType> options)
        {
            if (options.Contains(OptionType.WaterResolution))
            {
                SyncCpuFromGpu();
            }
        }

        /// <summary>
        /// Passes the cached values as overrides, so all six are written from the CPU to the
        /// material.
        /// </summary>
        private void GuiResyncWithMaterial()
        {
            SyncCpuFromGpu(WaveHeight, WaveSpeed, WaveSteepness, WaveDistance, WaveDirection, WaveCount);
        }

        /// <summary>
        /// Terrain height is read at coordinates truncated toward zero, so x = -1.5 reads column
        /// -1. Without Systems it uses -100.
        /// </summary>
        public float GetWaveHeightWS(float x, float z)
        {
            float terrainHeight = Systems?.World.Terrain.GetHeight((int)x, (int)z) ?? -100;
            float waveHeight = GerstnerWaves.SampleWaves(x, z, WaveSpeed, WaveHeight, WaveDistance, WaveDirection, WaveCount, terrainHeight);
            return transform.position.y + waveHeight;
        }

        /// <summary>
        /// Returns an approximation of the wave height on this position
        /// This approximation does not consider the wave steepness
        /// </summary>
        protected float GetApproximateWaveHeightWS(float x, float z)
        {
            float terrainHeight = Systems?.World.Terrain.GetHeight((int)x, (int)z) ?? -100;
            float waveHeight = GerstnerWaves.SampleWaves(x, z, WaveSpeed, WaveHeight, WaveDistance, WaveDirection, WaveCount, terrainHeight);
            return transform.position.y + waveHeight;
        }

        /// <summary>
        /// Returns early for bodies not driven by weather or before the scene and weather are
        /// ready. Speed, steepness, direction and count keep their synced values.
        /// </summary>
        private void Update()
        {
            // Only influence local weather
            if (!InfluencedByWeather || !SceneReady() || !Scene.Environment.Weather.Ready)
            {
                return;
            }

            // Update water mask
            if (!HasSetWaterMask && RenderFeature.WaterMaskPass.WaterMaskRef != null)
            {
                // Binds the mask by property name once the mask pass exposes a texture.
                WaterMaterialInstance.SetTexture("_WaterMaskTexture", RenderFeature.WaterMaskPass.WaterMaskRef);
            }

            // Update water parameters
            Scene.Environment.Weather.Local.Water.SetMaterial(WaterMaterialInstance, Scene.Environment.Sky.Sun.SkyProgress01);
            // Copying height and distance from local weather makes GetWaveHeightWS use the
            // weather's values.
            WaveHeight = Scene.Environment.Weather.Local.Water.WaveHeight;
            WaveDistance = Scene.Environment.Weather.Local.Water.WaveDistance;
        }
    }
}
