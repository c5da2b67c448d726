/*
 * Tracks when saves happen and how much real time passes between them. A first save stamps
 * FirstSave and queues an insert command. Later saves queue an update carrying the seconds since
 * the previous save, or since this object was created if no save time is recorded. LastSave is
 * stamped with local time on every call.
 */
using System;
using UnityEngine;
using IXNOREN.Database;

namespace IXNOREN.SaveLoad
{
    public sealed class SaveMetadata
    {
        private float TimeOfInstantiation;

        private float? TimeOfLastSave;

        public DateTime FirstSave { get; private set; }

        public DateTime LastSave { get; private set; }

        public SaveMetadata()
        {
            TimeOfInstantiation = Time.realtimeSinceStartup;
        }

        public void OnSave(bool isFirstSave)
        {
            LastSave = DateTime.Now;

            if (isFirstSave) {
                HandleFirstSave();
                return;
            }

            var timeSinceSave = 0f;

            // Had never saved, so use time since instantiation to estimate.
            if (!TimeOfLastSave.HasValue) {
                TimeOfLastSave = Time.realtimeSinceStartup;
                // Example: created at 100 s of real time and saved at 160 s gives 60.
                timeSinceSave = TimeOfLastSave.Value - TimeOfInstantiation;
            }
            // Had saved before, so use duration since last save.
            else {
                timeSinceSave = Time.realtimeSinceStartup - TimeOfLastSave.Value;
                TimeOfLastSave = Time.realtimeSinceStartup;
            }

            var command = new UpdateMetadataCommand(timeSinceSave);
            GameManager.Instance.Database.CommandPool.EnqueueCommand(command);
        }

        private void HandleFirstSave()
        {
            FirstSave = DateTime.Now;

            var command = new InsertMetadataCommand();
            GameManager.Instance.Database.CommandPool.EnqueueCommand(command);

            // Recording this makes the next save measure from this one.
            TimeOfLastSave = Time.realtimeSinceStartup;
        }
    }
}
