/*
 * Horizon and zenith sky gradients, which SkyController samples at the sun's SkyProgress01 when
 * the weather is ready.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherSkyProperties
    {
        public Gradient HorizonColor = new Gradient();
        public Gradient SkyColor = new Gradient();

        public void CopyInto(WeatherSkyProperties other)
        {
            other.HorizonColor = HorizonColor.Copy();
            other.SkyColor = SkyColor.Copy();
        }
    }
}
