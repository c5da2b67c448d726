namespace IXNOREN.Abilities
{
    /// <summary>
    /// Marks an entity's ability holder; AbilityBook is the component that carries it.
    /// </summary>
    public interface IAbilityBook
    {
    }
}
