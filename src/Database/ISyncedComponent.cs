namespace IXNOREN.Database
{
    /// <summary>
    /// Marks a component whose synced variables are stored with its entity. EntitySyncMonitor
    /// collects every one on the entity and its children and tracks their synced fields.
    /// </summary>
    public interface ISyncedComponent
    {
    }
}
