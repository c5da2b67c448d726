/*
 * Holds a configurable maximum weapon sound distance, 50 by default, and an Initialize method
 * whose body is empty.
 */
using NotNull = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;
using IXNOREN.Animation;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Audio
{
    public sealed class WeaponAudioController : IXNORENBehaviour
    {
        public float MaxWeaponDistance = 50.0f;

        public void Initialize()
        {
        }
    }
}
