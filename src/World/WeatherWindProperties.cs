/*
 * Wind speed, strength and trail colour gradient; PrecipitationManager uses Speed to tilt rain,
 * and CopyInto passes the gradient through Copy.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherWindProperties
    {
        public float Speed;
        public float Strength;
        public Gradient TrailColor = new Gradient();

        public void CopyInto(WeatherWindProperties other)
        {
            other.Speed = Speed;
            other.Strength = Strength;
            other.TrailColor = TrailColor.Copy();
        }
    }
}
