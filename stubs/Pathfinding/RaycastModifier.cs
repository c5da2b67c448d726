// Stand-in for the A* Pathfinding Project's RaycastModifier: a path post-processor that drops the points
// the path can do without, testing with raycasts. Plain: Apply leaves the path as it is.
using UnityEngine;

namespace Pathfinding
{
    /// <summary>
    /// Its settings, as set; Apply changes nothing.
    /// </summary>
    public class RaycastModifier : MonoBehaviour
    {
        /// <summary>
        /// How thoroughly the path is simplified.
        /// </summary>
        public enum Quality
        {
            Medium
        }

        public Quality quality;
        public Vector3 raycastOffset;
        public LayerMask mask;
        public bool useRaycasting;

        public void Apply(Path p)
        {
        }
    }
}
