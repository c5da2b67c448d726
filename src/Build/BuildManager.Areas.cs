using System;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
    /// <summary>
    /// Describes a collider whose box can exclude placement based on other tagged exclusion areas.
    /// </summary>
    public sealed class ExclusionArea
    {
        public enum ExclusionLogic { And, Or }
        public Collider Collider { get; set; }
        public ExclusionLogic Logic { get; set; }

        public bool Excluded(Vector3 position)
        {
            switch(Logic)
            {
                case ExclusionLogic.And: return And(position);
                case ExclusionLogic.Or: return Or(position);
                // Unknown logic values never exclude.
                default: return false;
            }
        }

        /// <summary>
        /// Returns true if the collider's box at 'position' overlaps another collider tagged ExclusionArea
        /// </summary>
        private bool And(Vector3 position)
        {
            Bounds bound = Collider.bounds;

            // The box is placed at position plus the bounds centre, which is already in world
            // space, so position acts as an extra offset; only layer 6 is queried.
            Collider[] allOverlaps = Physics.OverlapBox(position + bound.center, bound.size * 0.5f, Collider.transform.rotation, LayerMasks.Only(6));

            if(allOverlaps != null && allOverlaps.Length < 1)
            {//Don't care about stuff that don't overlap with it
                return false;
            }
            for(int i = 0; i < allOverlaps.Length; i++)
            {
                // Skips its own collider so an area never excludes itself.
                if(string.Equals(allOverlaps[i].gameObject.tag, "ExclusionArea") && allOverlaps[i].gameObject != Collider.gameObject)
                {//Found something that is marked with ExclusionArea tag, & def not itself
                    return true;
                }
            }

            return false;
        }

        private bool Or(Vector3 position)
        {
            // Or mode always returns false, so it never excludes.
            return false;
        }
    }
}
