/*
 * Test entity component holding two synced float values, progress and remaining, with a setter for
 * progress.
 */
using UnityEngine;
using IXNOREN.Database.Models;

namespace IXNOREN.Entities
{
    /// <summary>
    /// Test component holding synced entity values.
    /// </summary>
    public sealed class DevEntitySyncTest : EntityBehaviour, Database.ISyncedComponent
    {
        private Database.SyncedFloat Progress = new Database.SyncedFloat();
        private Database.SyncedFloat Remaining = new Database.SyncedFloat();

        /// <summary>
        /// Stores the given value as is, without clamping or range checks.
        /// </summary>
        public void SetProgress(float progress)
        {
            Progress.Value = progress;
        }
    }
}
