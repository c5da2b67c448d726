/*
 * Holds cloud coverage and bottom and top colour gradients; CopyInto writes them into another
 * instance, passing the gradients through Copy and assigning coverage directly.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class WeatherCloudProperties 
    {
        public float Coverage;
        public Gradient BottomColor = new Gradient();
        public Gradient TopColor = new Gradient();

        public void CopyInto(WeatherCloudProperties other)
        {
            other.Coverage = Coverage;
            other.BottomColor = BottomColor.Copy();
            other.TopColor = TopColor.Copy();
        }
    }
}
