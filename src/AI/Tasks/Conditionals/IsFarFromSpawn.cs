/*
 * Succeeds once the entity has strayed farther than a set distance from where it stood when the
 * task awoke.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Movement")]
    [TaskDescription("Checks if the entity is beyond a set distance from its spawn point.")]
    public sealed class IsFarFromSpawn : IXNORENConditional
    {
        public float MaxDistanceFromSpawn = 50f;
        
        private float MaxDistanceSquared;
        private Vector3 SpawnPoint;

        public override void OnAwake()
        {
            base.OnAwake();
            // The spawn point and squared limit are fixed here, so later edits to
            // MaxDistanceFromSpawn have no effect; the default 50 becomes 2500.
            SpawnPoint = transform.position;
            MaxDistanceSquared = MaxDistanceFromSpawn * MaxDistanceFromSpawn;
        }

        protected override TaskStatus Update()
        {
            // Full 3D squared distance, so height differences count.
            if (MathUtils.DistanceSq(SpawnPoint.x, SpawnPoint.y, SpawnPoint.z, transform.position.x,
                    transform.position.y, transform.position.z) > MaxDistanceSquared)
            {
                return TaskStatus.Success;
            }
            return TaskStatus.Failure;
        }
    }
}
