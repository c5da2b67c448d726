using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Entities.State
{
    /// <summary>
    /// Serves as common state data about the Entity.  It does not dictate or reference the actual
    /// operational state the Entity is in (ie: Idling, Running, Sprinting, etc.)  Derived classes
    /// should store relevant information about the current state of the Entity in question.
    /// </summary>
    public abstract class EntityStateContext : EntityBehaviour
    {
        /// <summary>
        /// Empty base so derived contexts can override and call base.Update() without any effect.
        /// </summary>
        protected virtual void Update()
        {
        }
    }
}
