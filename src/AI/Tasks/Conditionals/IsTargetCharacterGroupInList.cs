/*
 * Searches AIContext.NearbyEntities for a character of the chosen group, optionally requiring it
 * to be alive, and can make the first match the AI target.
 */
using BehaviorDesigner.Runtime.Tasks;
using IXNOREN.Entities;
using IXNOREN.Entities.Character;
using IXNOREN.Utils;

namespace IXNOREN.AI.Tasks.Conditionals
{
    [TaskCategory("Targets")]
    [TaskDescription("Returns success if a character of the specified group is in the AIContext.NearbyEntities list.")]
    public sealed class IsTargetCharacterGroupInList : IXNORENConditional
    {
        public CharacterGroup TargetGroup;
        public bool SetNearestEntityAsTarget = true;
        public bool TargetMustBeAlive = true;

        protected override TaskStatus Update()
        {
            var entities = AIContext.NearbyEntities;
            if (entities.IsNullOrEmpty())
            {
                return TaskStatus.Failure;
            }

            // The list keeps the order AreEntitiesNearby produced, so after its near-to-far sort
            // the first match is the nearest; unsorted, it is only the first found.
            for (var i = 0; i < entities.Count; ++i)
            {
                var character = entities[i].gameObject.GetComponent<CharacterEntity>();
                if (character != null && character.Group == TargetGroup)
                {
                    // With TargetMustBeAlive false, any life state passes.
                    if (character.Stats.LifeState == EntityLifeState.Alive || !TargetMustBeAlive)
                    {
                        if (SetNearestEntityAsTarget)
                        {
                            AIContext.TargetObject = character.gameObject;
                        }
                        return TaskStatus.Success;
                    }
                }
            }
            return TaskStatus.Failure;
        }
    }
}
