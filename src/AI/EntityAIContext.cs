using System.Collections.Generic;
using IXNOREN.Entities;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.AI
{
    /// <summary>
    /// The context that holds variables for perception and sensory data.
    /// </summary>
    public sealed class EntityAIContext : IXNORENBehaviour
    {
        /// <summary>
        /// The internal context dictionary.
        /// </summary>
        private Dictionary<ContextKey, object> Context = new Dictionary<ContextKey, object>();

        /// <summary>
        /// Determines if a target perception exists.
        /// </summary>
        public bool HasTarget => TargetObject != null || TargetPosition.HasValue;

        /// <summary>
        /// Gets or sets the target object.
        /// </summary>
        public GameObject TargetObject
        {
            get
            {
                return Get(ContextKey.TargetObject) as GameObject;
            }
            set
            {
                Set(ContextKey.TargetObject, value);
            }
        }

        /// <summary>
        /// Gets or sets the target position.
        /// </summary>
        public Vector3? TargetPosition
        {
            get
            {
                // Unset keys and values of another type both read as null.
                return Get(ContextKey.TargetPosition) as Vector3?;
            }
            set
            {
                Set(ContextKey.TargetPosition, value);
            }
        }

        /// <summary>
        /// Gets or sets the list of nearby entities.
        /// </summary>
        public List<Entity> NearbyEntities
        {
            get
            {
                return Get(ContextKey.NearbyEntities) as List<Entity>;
            }
            set
            {
                Set(ContextKey.NearbyEntities, value);
            }
        }

        /// <summary>
        /// Gets or sets the list of nearby items.
        /// </summary>
        public List<GameObject> NearbyItems
        {
            get
            {
                return Get(ContextKey.NearbyItems) as List<GameObject>;
            }
            set
            {
                Set(ContextKey.NearbyItems, value);
            }
        }

        /// <summary>
        /// Gets or sets the last valid position.
        /// </summary>
        public Vector3? LastValidPosition
        {
            get
            {
                return Get(ContextKey.LastValidPosition) as Vector3?;
            }
            set
            {
                Set(ContextKey.LastValidPosition, value);
            }
        }

        /// <summary>
        /// Gets or sets the last target position.
        /// </summary>
        public Vector3? LastTargetPosition
        {
            get
            {
                return Get(ContextKey.LastTargetPosition) as Vector3?;
            }
            set
            {
                Set(ContextKey.LastTargetPosition, value);
            }
        }

        /// <summary>
        /// Gets or sets if the current target is in sight.
        /// </summary>
        public bool? IsTargetInSight
        {
            get
            {
                return Get(ContextKey.IsTargetInSight) as bool?;
            }
            set
            {
                Set(ContextKey.IsTargetInSight, value);
            }
        }

        /// <summary>
        /// Gets or sets if this character is in combat.
        /// </summary>
        public bool? IsInCombat
        {
            get
            {
                return Get(ContextKey.IsInCombat) as bool?;
            }
            set
            {
                Set(ContextKey.IsInCombat, value);
            }
        }

        /// <summary>
        /// Determines if this context has the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>True if valid.</returns>
        public bool Has(ContextKey key)
        {
            return Context.ContainsKey(key);
        }

        /// <summary>
        /// Gets the value at the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The value if valid, null otherwise.</returns>
        public object Get(ContextKey key)
        {
            // Returns null for a missing key, so properties cannot tell unset from set to null.
            if (Context.TryGetValue(key, out object value))
            {
                return value;
            }
            return default;
        }

        /// <summary>
        /// Sets the value at the given key.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="obj">The value.</param>
        public void Set(ContextKey key, object obj)
        {
            // Setting null stores the key with a null value; Has then returns true.
            Context[key] = obj;
        }

        /// <summary>
        /// Clears all the context values.
        /// </summary>
        public void Clear()
        {
            Context.Clear();
        }
    }
}
