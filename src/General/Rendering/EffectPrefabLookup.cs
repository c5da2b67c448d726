/*
 * Maps effect types to prefabs, serialized through Odin so the dictionary can be edited, and
 * instantiates them on request.
 */
namespace IXNOREN.General.Rendering
{
    using System.Collections.Generic;
    using Sirenix.OdinInspector;
    using Sirenix.Serialization;
    using UnityEngine;

    public sealed class EffectPrefabLookup : IXNORENBehaviour
    {
        [OdinSerialize]
        public Dictionary<EffectPrefabType, GameObject> PrefabMap = new();

        public GameObject InstantiateEffectPrefab(EffectPrefabType effectType, Transform parent = null)
        {
            // None, or a type with no mapped prefab, returns null instead of an instance, so
            // callers must handle null.
            if (effectType == EffectPrefabType.None) return null;
            if(this.PrefabMap.TryGetValue(effectType, out var prefab))
            {
                if (parent == null) return Instantiate(prefab);
                return Instantiate(prefab, parent);
            }
            return null;
        }
    }
}
