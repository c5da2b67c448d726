using IXNOREN.Database;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Allows a place to re-spawn safely in the world after the player has died.
    /// NOTE:  These can persist across all accounts, and are the result of the player safely levelling.
    /// </summary>
    public sealed class PlayerRespawnPoint : IXNORENBehaviour, ISyncedComponent
    {
        private SyncedBool RespawnPointFlag = new SyncedBool();

        private void Start()
        {
            // Setting the synced flag on Start marks this entity as a respawn point for the sync
            // layer.
            RespawnPointFlag.Set(true); // set the sync flag
        }
    }
}
