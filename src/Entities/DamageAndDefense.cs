namespace IXNOREN.Entities
{
    /// <summary>
    /// DamageMultiplier scales damage of DamageType and FlatModifier adds to it. For example, 10
    /// base ×1.5 +2 gives 17 if applied in that order.
    /// </summary>
    public struct DamageAndDefense
    {
        public DamageType DamageType;
        public float DamageMultiplier;
        public float FlatModifier;
    }
}
