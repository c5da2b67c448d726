namespace IXNOREN.Entities
{
    /// <summary>
    /// DamageMultiplier scales damage of DamageType and FlatModifier is added to the (negative)
    /// health change, so a positive value takes that much off. For example, 10 base ×1.5 with 2
    /// gives 13 if applied in that order.
    /// </summary>
    public struct DamageAndDefense
    {
        public DamageType DamageType;
        public float DamageMultiplier;
        public float FlatModifier;
    }
}
