/*
 * A placement point's position and normal, defaulting to origin and up.
 */
using UnityEngine;

namespace IXNOREN.Build
{
    public sealed class PlacementPoint
    {
        public Vector3 Position = Vector3.zero;
        public Vector3 Normal = Vector3.up;
    }
}
