/*
 * Succeeds when the player controller is within Distance of this task's transform, and can make
 * the player's GameObject the AI target.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    public sealed class IsPlayerNearby : IXNORENConditional
    {
        public float Distance = 10f;
        public bool SetPlayerAsTarget;
        
        protected override TaskStatus Update()
        {
            // A 3D distance with an inclusive bound: a player exactly 10 units away still counts
            // with the default.
            if (Vector3.Distance(transform.position, Systems.PlayerData.PlayerController.transform.position) <= Distance)
            {
                if (SetPlayerAsTarget)
                {
                    AIContext.TargetObject = Systems.PlayerData.PlayerGo;
                }
                return TaskStatus.Success;
            }

            return TaskStatus.Failure;
        }
    }
}
