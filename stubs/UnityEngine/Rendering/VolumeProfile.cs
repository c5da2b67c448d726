// Stand-in for UnityEngine.Rendering's VolumeProfile: holds the volume components added to it; blends nothing.
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();

        /// <summary>The first component of type T in the profile; false when there is none.</summary>
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            foreach (VolumeComponent candidate in components)
            {
                if (candidate is T match)
                {
                    component = match;
                    return true;
                }
            }
            component = null;
            return false;
        }
    }
}
