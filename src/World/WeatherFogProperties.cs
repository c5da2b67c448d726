/*
 * Holds the fog settings of a weather profile and pushes them to a fog material. CopyInto writes
 * every field into another instance: gradients and the curve through Copy, plain values and the
 * noise texture reference directly. SetMaterial reads the sun's SkyProgress01 through the game
 * manager's current scene and evaluates the start, end and skybox colour gradients and the skybox
 * intensity curve there. It sends these, with the remaining values, to the shader by ShaderIds,
 * together with the forward direction of the scene's primary directional light, so the sky's sun
 * and that light must exist when it is called.
 */
using UnityEngine;
using IXNOREN.General;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherFogProperties
    {
        public float Intensity;
        
        public float DistanceStart;
        public float DistanceEnd;
        public float DistanceFallOff;

        public float HeightStart;
        public float HeightEnd;
        public float HeightFallOff;

        public float EndContribution;
        
        public Gradient StartColor = new Gradient();
        public Gradient EndColor = new Gradient();
        
        /// <summary>
        /// SetMaterial takes the shader's skybox intensity from SkyboxIntensityCurve, not from this
        /// field.
        /// </summary>
        public float SkyboxIntensity;
        public float SkyboxCoverage;
        public float SkyboxFallOff;

        public AnimationCurve SkyboxIntensityCurve = new AnimationCurve();
        public Gradient SkyboxColor = new Gradient();

        public float DirectionalIntensity;
        public float DirectionalFallOff;
        
        /// <summary>
        /// These directional colours are fixed HDR values sent unchanged, unlike the gradient
        /// colours that vary with the sun's height.
        /// </summary>
        [ColorUsage(false, true)]
        public Color DirectionalWorldStartColor;
        [ColorUsage(false, true)]
        public Color DirectionalWorldEndColor;
        [ColorUsage(false, true)]
        public Color DirectionalSkyboxStartColor;
        [ColorUsage(false, true)]
        public Color DirectionalSkyboxEndColor;

        public Texture2D NoiseTexture;
        public float NoiseIntensity;
        public float NoiseSpeed;
        public float NoiseTiling;

        public void CopyInto(WeatherFogProperties other)
        {
            other.Intensity = Intensity;
            other.DistanceStart = DistanceStart;
            other.DistanceEnd = DistanceEnd;
            other.DistanceFallOff = DistanceFallOff;
            other.HeightStart = HeightStart;
            other.HeightEnd = HeightEnd;
            other.HeightFallOff = HeightFallOff;
            other.StartColor = StartColor.Copy();
            other.EndColor = EndColor.Copy();
            other.EndContribution = EndContribution;
            other.SkyboxIntensityCurve = SkyboxIntensityCurve.Copy();
            other.SkyboxIntensity = SkyboxIntensity;
            other.SkyboxCoverage = SkyboxCoverage;
            other.SkyboxFallOff = SkyboxFallOff;
            other.SkyboxColor = SkyboxColor.Copy();
            other.DirectionalIntensity = DirectionalIntensity;
            other.DirectionalFallOff = DirectionalFallOff;
            other.DirectionalWorldStartColor = DirectionalWorldStartColor;
            other.DirectionalWorldEndColor = DirectionalWorldEndColor;
            other.DirectionalSkyboxStartColor = DirectionalSkyboxStartColor;
            other.DirectionalSkyboxEndColor = DirectionalSkyboxEndColor;
            // The texture is shared by reference, because Texture2D is a Unity object.
            other.NoiseTexture = NoiseTexture;
            other.NoiseIntensity = NoiseIntensity;
            other.NoiseSpeed = NoiseSpeed;
            other.NoiseTiling = NoiseTiling;
        }

        public void SetMaterial(Material material)
        {
            if (material == null) { return; }
            // All gradients and the curve are sampled at the same position: SkyProgress01 0 (sun
            // at nadir), 0.5 (sun on the horizon) and 1 (zenith) select their left end, middle and
            // right end.
            var sunProgress01 = GameManager.Instance.World.Scene.Environment.Sky.Sun.SkyProgress01;
            var startColor = StartColor.Evaluate(sunProgress01);
            var endColor = EndColor.Evaluate(sunProgress01);
            var skyboxColor = SkyboxColor.Evaluate(sunProgress01);
            material.SetFloat(ShaderIds.Intensity, Intensity);
            material.SetFloat(ShaderIds.DistanceStart, DistanceStart);
            material.SetFloat(ShaderIds.DistanceEnd, DistanceEnd);
            material.SetFloat(ShaderIds.DistanceFallOff, DistanceFallOff);
            material.SetFloat(ShaderIds.HeightStart, HeightStart);
            material.SetFloat(ShaderIds.HeightEnd, HeightEnd);
            material.SetFloat(ShaderIds.HeightFallOff, HeightFallOff);
            material.SetColor(ShaderIds.StartColor ,startColor);
            material.SetColor(ShaderIds.EndColor ,endColor);
            material.SetFloat(ShaderIds.EndContribution, EndContribution);
            // Because the curve is evaluated at the sun's progress, one profile can fade skybox
            // fog between night and day.
            material.SetFloat(ShaderIds.SkyboxIntensity, SkyboxIntensityCurve.Evaluate(sunProgress01));
            material.SetFloat(ShaderIds.SkyboxCoverage, SkyboxCoverage);
            material.SetFloat(ShaderIds.SkyboxFallOff, SkyboxFallOff);
            material.SetColor(ShaderIds.SkyboxColor,skyboxColor);
            // Directional fog uses the light's forward vector, which points from the light into
            // the scene.
            material.SetVector(ShaderIds.DirectionalDirection, GameManager.Instance.World.Scene.Environment.LightController.PrimaryDirectionalLight.transform.forward);
            material.SetFloat(ShaderIds.DirectionalIntensity, DirectionalIntensity);
            material.SetFloat(ShaderIds.DirectionalFallOff, DirectionalFallOff);
            material.SetColor(ShaderIds.DirectionalWorldStartColor,DirectionalWorldStartColor);
            material.SetColor(ShaderIds.DirectionalWorldEndColor,DirectionalWorldEndColor);
            material.SetColor(ShaderIds.DirectionalSkyboxStartColor,DirectionalSkyboxStartColor);
            material.SetColor(ShaderIds.DirectionalSkyboxEndColor,DirectionalSkyboxEndColor);
            material.SetTexture(ShaderIds.NoiseTexture , NoiseTexture);
            material.SetFloat(ShaderIds.NoiseIntensity, NoiseIntensity);
            material.SetFloat(ShaderIds.NoiseSpeed, NoiseSpeed);
            material.SetFloat(ShaderIds.NoiseTiling, NoiseTiling);
        }
    }
}
