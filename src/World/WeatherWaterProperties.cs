/*
 * Water colour gradients and wave settings of a weather profile. CopyInto writes them into another
 * instance, with gradients passed through Copy. SetMaterial samples both gradients at the sun
 * progress the caller passes and sends them along with the wave values; a null material is
 * ignored.
 */
using UnityEngine;
using IXNOREN.General;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherWaterProperties
    {
        public Gradient ShallowColor = new Gradient();
        public Gradient DeepColor = new Gradient();
        public float WaveHeight;
        public float WaveDistance;

        public void CopyInto(WeatherWaterProperties other)
        {
            other.ShallowColor = ShallowColor.Copy();
            other.DeepColor = DeepColor.Copy();
            other.WaveHeight = WaveHeight;
            other.WaveDistance = WaveDistance;
        }
        
        public void SetMaterial(Material material, float sunProgress01)
        {
            if (material == null) { return; }
            // E.g. progress 0.5 picks each gradient's midpoint colour.
            material.SetColor(ShaderIds.ShallowColor , ShallowColor.Evaluate(sunProgress01));
            material.SetColor(ShaderIds.DeepColor , DeepColor.Evaluate(sunProgress01));
            material.SetFloat(ShaderIds.WaveHeight , WaveHeight);
            material.SetFloat(ShaderIds.WaveDistance , WaveDistance);
        }
    }
}
