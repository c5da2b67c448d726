/*
 * A fog volume component. It registers itself with DepthFogPass on Start and unregisters on
 * OnDestroy. SetMaterial copies its inspector settings into a material's shader properties. The
 * gradient colours are sampled at the sun's sky progress, so they follow that value. Directional
 * fog values are written only when the caller asks for them. The MeshFilter fetched at Start is
 * exposed to callers.
 */
using UnityEngine;
using IXNOREN.General.Rendering;
using IXNOREN.General.Rendering.RenderFeature;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class DepthFog : IXNORENBehaviour
    {
        public bool IsGlobalFog;

        public float Intensity = 1;
        
        public float DistanceStart;
        
        public float DistanceEnd = 1000;
        
        public float DistanceFallOff = 1;

        public float HeightStart;
        
        public float HeightEnd = 100;
        
        public float HeightFallOff = 1;

        public Gradient StartColor;

        public Gradient EndColor;

        public float EndContribution = 1;

        public Gradient SkyboxColor;
        
        public float SkyboxIntensity = 1;
        
        public float SkyboxCoverage = 1;
        
        public float SkyboxFallOff = 1;
        
        /// <summary>
        /// Unity's ColorUsage attribute with these arguments shows an HDR colour picker without
        /// alpha; the same applies to the three colours below.
        /// </summary>
        [ColorUsage(false, true)]
        public Color DirectionalWorldStartColor;
        
        [ColorUsage(false, true)]
        public Color DirectionalWorldEndColor;
        
        [ColorUsage(false, true)]
        public Color DirectionalSkyboxStartColor;
        
        [ColorUsage(false, true)]
        public Color DirectionalSkyboxEndColor;
        
        public float DirectionalIntensity = 1;
        
        public float DirectionalFallOff = 1;
        
        public Texture2D NoiseTexture;
        
        public float NoiseIntensity = 0.1f;
        
        public float NoiseSpeed = 1;
        
        public float NoiseTiling = 1;
        
        public MeshFilter MeshFilter { get; private set; }

        void Start()
        {
            MeshFilter = GetComponent<MeshFilter>();
            // MeshFilter is assigned before registration, so the volume already has it when added
            // to the pass.
            DepthFogPass.AddFogVolume(this);
        }

        void OnDestroy()
        {
            DepthFogPass.RemoveFogVolume(this);
        }

        void Update()
        {
            SystemsReady();
        }

        public void SetMaterial(Material material, bool useDirectionalFog)
        {
            // A null material is ignored. All other inputs are dereferenced without checks.
            if (material == null)
            {
                return;
            }

            // The chain from Systems down to the sun is not null-checked, so the world scene,
            // environment and sky must exist before this runs.
            float skyProgress = Systems.World.Scene.Environment.Sky.Sun.SkyProgress01;
            
            // Depth Fog materials
            material.SetFloat(ShaderIds.Intensity, Intensity);
            material.SetFloat(ShaderIds.DistanceStart, DistanceStart);
            material.SetFloat(ShaderIds.DistanceEnd, DistanceEnd);
            material.SetFloat(ShaderIds.DistanceFallOff, DistanceFallOff);
            material.SetFloat(ShaderIds.HeightStart, HeightStart);
            material.SetFloat(ShaderIds.HeightEnd, HeightEnd);
            material.SetFloat(ShaderIds.HeightFallOff, HeightFallOff);
            material.SetColor(ShaderIds.StartColor, StartColor.Evaluate(skyProgress));
            material.SetColor(ShaderIds.EndColor, EndColor.Evaluate(skyProgress));
            material.SetFloat(ShaderIds.EndContribution, EndContribution);
            
            // Skybox Fog materials
            material.SetFloat(ShaderIds.SkyboxIntensity, SkyboxIntensity);
            material.SetFloat(ShaderIds.SkyboxCoverage, SkyboxCoverage);
            material.SetFloat(ShaderIds.SkyboxFallOff, SkyboxFallOff);
            material.SetColor(ShaderIds.SkyboxColor, SkyboxColor.Evaluate(skyProgress));
            
            // Directional fog materials
            if (useDirectionalFog)
            {
                // Uses the forward vector of the light that LightController creates. That light
                // must exist when directional fog is requested.
                material.SetVector(ShaderIds.DirectionalDirection, Systems.World.Scene.Environment.LightController.PrimaryDirectionalLight.transform.forward);
                material.SetFloat(ShaderIds.DirectionalIntensity, DirectionalIntensity);
                material.SetFloat(ShaderIds.DirectionalFallOff, DirectionalFallOff);
                material.SetColor(ShaderIds.DirectionalWorldStartColor, DirectionalWorldStartColor);
                material.SetColor(ShaderIds.DirectionalWorldEndColor, DirectionalWorldEndColor);
                material.SetColor(ShaderIds.DirectionalSkyboxStartColor, DirectionalSkyboxStartColor);
                material.SetColor(ShaderIds.DirectionalSkyboxEndColor, DirectionalSkyboxEndColor);
            }
            
            // Noise materials
            material.SetTexture(ShaderIds.NoiseTexture, NoiseTexture);
            material.SetFloat(ShaderIds.NoiseIntensity, NoiseIntensity);
            material.SetFloat(ShaderIds.NoiseSpeed, NoiseSpeed);
            material.SetFloat(ShaderIds.NoiseTiling, NoiseTiling);
        }
    }
}
