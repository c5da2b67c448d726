using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif

#if UNITY_EDITOR
using IXNOREN.Editor;
#endif

namespace IXNOREN.Abilities
{
    public enum AbilitySet
    {
        Unknown,
        Basic
    }
}
