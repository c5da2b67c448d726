namespace IXNOREN.World
{
    /// <summary>
    /// Marks a group of entity spawns that a region descriptor lists for world generation, such as
    /// the uniform and the cluster spawn groups.
    /// </summary>
    public interface IRegionEntitySpawnGroup
    {
    }
}
