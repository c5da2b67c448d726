/*
 * A serializable effect record holding a type, a target stat and a value.
 */
using System;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Items
{
    [Serializable]
    public struct ConsumableEffect
    {
        public ConsumableEffectType Type;
        public StatType Stat;
        public float Value;

        /// <summary>
        /// Counts only when a type is set and Value is nonzero as IsZero judges it.
        /// </summary>
        public bool HasEffect()
        {
            return Type != ConsumableEffectType.None && !Value.IsZero();
        }

        private bool IsDefined => Type != ConsumableEffectType.None;
    }
}
