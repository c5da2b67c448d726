using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
    public sealed class SnapPoint
    {
        /// <summary>
        /// Local-space position, rotated and offset by the buildable's transform when used.
        /// </summary>
        public Vector3 Position = Vector3.zero;

        /// <summary>
        /// Normals are compared against thresholds like -0.9, so Prepare should normalise them
        /// first.
        /// </summary>
        public Vector3 Normal = Vector3.up;
    }

    /// <summary>
    /// Snap Points are categorized into groups arbitrarily to make a list of only the snap points that make sense for the current type
    /// 
    /// Examples: 
    /// A[0] front door snap can be built to A[1] porch in normal to normal Snap.
    /// 
    /// B[0] backdoor snap, however, can not be snapped to A[1] porch out points.
    /// 
    /// Only B[1] porch snaps matter for this.
    /// 
    /// Other assets can have different types of snaps to do different things.  Like diagonals that can not be built to other diagonals.
    /// </summary>
    public sealed class SnapPointBundle
    {
        /// <summary>
        /// Null or empty means the bundle applies to every build type.
        /// </summary>
        public HashSet<BuildType> SnapFilter;

        public List<SnapPoint> SnapPoints = new List<SnapPoint>();

        /// <summary>
        /// Radius used both for the overlap search in GetNearestOverlappedGlobalSnap and for the
        /// gizmo.
        /// </summary>
        public float SnapRadius = 0.2f;

        public Color GizmoColor = Colors.LightGreen;

        /// <summary>
        /// Ensures all snap normals are normalized before use
        /// </summary>
        public void Prepare()
        {
            if(SnapPoints == null)
            {
                return;
            }

            foreach(var snapPoint in SnapPoints)
            {
                // Normal is a field, so Normalize changes the stored vector in place.
                snapPoint.Normal.Normalize();
            }
        }

        public bool AppliesTo(BuildType buildType)
        {
            // A null list gives null here, which is not 0, so null snap points fall through to the
            // filter check.
            if(SnapPoints?.Count == 0)
            {//Doesn't have any real snaps, return false
                return false;
            }

            if(SnapFilter == null || SnapFilter.Count == 0)
            {//Empty list of applicable preview types, return true
                return true;
            }

            //Have filter list, make sure buildType is applicable
            return SnapFilter.Contains(buildType);
        }

        public void OnDrawGizmos(Vector3 position, Quaternion rotation)
        {
            var originalColor = Gizmos.color;
            
            foreach(var snapPoint in SnapPoints)
            {               
                Gizmos.color = GizmoColor;
                Vector3 point = position + (rotation * snapPoint.Position);
                Gizmos.DrawWireSphere(point, SnapRadius);
                Gizmos.DrawSphere(point, SnapRadius * 0.2f);

                Gizmos.color = Color.blue;
                // Draws the normal at twice the snap radius so its direction is visible beyond the
                // sphere.
                Gizmos.DrawLine(point, point + (rotation * snapPoint.Normal) * SnapRadius * 2.0f);
            }

            Gizmos.color = originalColor;
        }
    }
}
