/*
 * Runs the inherited mixed-mode spawns when its entity's destroyed callback fires.
 */
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Utils;
 
namespace IXNOREN.Entities
{
    public sealed class SpawnOnDestruction : MixedModeSpawner
    {
        public override void OnEntityDestroyed()
        {
            TriggerSpawns();
        }
    }
}
