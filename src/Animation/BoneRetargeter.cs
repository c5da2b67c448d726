using System;
using System.Collections.Generic;
using UnityEngine;

namespace IXNOREN.Animation
{
    /// <summary>
    /// A utility class used to retarget SkinnedMeshRenderer bone arrays.
    /// </summary>
    public sealed class BoneRetargeter : MonoBehaviour
    {
        /// <summary>
        /// The target whose bone array we should be using.
        /// </summary>
        public SkinnedMeshRenderer TargetMeshRenderer;

        /// <summary>
        /// If set to ignore the spine during retargeting.
        /// </summary>
        public bool IgnoreSpine;

        /// <summary>
        /// Initializes the component.
        /// </summary>
        private void Start()
        {
            // Runs once at start, so bones added to the target later are not picked up.
            Retarget(GetComponent<SkinnedMeshRenderer>(), TargetMeshRenderer, IgnoreSpine);
        }

        /// <summary>
        /// Retargets the given mesh renderer with the bones from the given target.
        /// </summary>
        /// <param name="from">The mesh renderer to retarget.</param>
        /// <param name="to">The mesh renderer whose bones we want to get.</param>
        public static void Retarget(SkinnedMeshRenderer from, SkinnedMeshRenderer to, bool ignoreSpine = false)
        {
            // A missing renderer on either side makes this a no-op rather than an error.
            if (from == null || to == null)
            {
                return;
            }

            // Bones are matched by name only, so two target bones sharing a name make Add throw.
            Dictionary<string, Transform> rootLookup = new Dictionary<string, Transform>(to.bones.Length);
            foreach (Transform targetBone in to.bones)
            {
                rootLookup.Add(targetBone.name, targetBone);
            }

            Transform[] bones = new Transform[from.bones.Length];
            // The result keeps the source order and length, because the mesh's bone weights index
            // into this array.
            for (int i = 0; i < from.bones.Length; ++i)
            {
                // Only a bone named exactly "spine", in any case, is kept; other spine bones are
                // still remapped.
                if (ignoreSpine && string.Equals(from.bones[i].name, "spine", StringComparison.OrdinalIgnoreCase))
                {
                    bones[i] = from.bones[i];
                }
                else if (rootLookup.TryGetValue(from.bones[i].name, out Transform newBone))
                {
                    bones[i] = newBone;
                }
                else
                {
                    // An unmatched bone keeps its own transform, so that part of the mesh stays on
                    // the old skeleton instead of breaking the array.
                    Logger.Warning("... No matching bone '" + from.bones[i].name + "' found in target.");
                    bones[i] = from.bones[i];
                }
            }

            from.bones = bones;
        }
    }
}
