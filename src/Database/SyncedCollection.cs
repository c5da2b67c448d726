/*
 * Tracks a set of SyncedVar objects by id and stores them together as one JSON object of id to
 * value. Vars are registered explicitly or found by reflection on an object's SyncedVarBase
 * fields. Registration, removal and change alerts set IsDirty. ToString serialises current values,
 * and LoadFromJson pushes saved values back into vars that are already tracked, so Track must run
 * before loading.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using IXNOREN.Utils;

namespace IXNOREN.Database
{
    /// <summary>
    /// Stores collection of "synced" variables that can be used to track
    /// reflective object state changes. This is useful for serialization
    /// </summary>
    public sealed class SyncedCollection
    {
        /// <summary>
        /// Dirty state indicates whether the underlying values and types in the collection
        /// have changed and need updated in the database
        /// </summary>
        public bool IsDirty { get; private set; }

        /// <summary>
        /// Keyed by each var's Id. Registering a second var with the same Id replaces the first.
        /// </summary>
        private Dictionary<string, SyncedVarBase> SyncedVars;
        
        public SyncedCollection()
        {
            SyncedVars = new Dictionary<string, SyncedVarBase>();
        }

        public void Track(params SyncedVarBase[] syncedVars)
        {
            foreach (var syncedVar in syncedVars)
            {
                SyncedVars[syncedVar.Id] = syncedVar;
            }
            // Marks the collection dirty even when no vars were passed.
            IsDirty = true;
        }

        public void Track(object obj, System.Type type)
        {
            if (obj == null)
            {
                return;
            }

            const bool includeParents = true;
            const bool includeFields = true;
            const bool checkAssignable = true;
            var syncedVarFields = ReflectionUtils.GetFields<SyncedVarBase>(obj, includeParents, includeFields, checkAssignable);
            foreach (var fieldInfo in syncedVarFields)
            {
                var syncedVar = fieldInfo.GetValue(obj) as SyncedVarBase;
                if (syncedVar != null)
                {
                    // Ids are built as TypeName.fieldName from the type argument, such as
                    // "Player.health" for type Player and field health. Unlike the base
                    // constructor, this does not lowercase the id.
                    syncedVar.Id = string.Concat(type.Name, '.', fieldInfo.Name);
                    SyncedVars[syncedVar.Id] = syncedVar;
                    // Null fields are skipped, so the collection is marked dirty only if at least
                    // one var was registered.
                    IsDirty = true;
                }
            }
        }

        public void Untrack(params SyncedVarBase[] syncedVars)
        {
            foreach (var syncedVar in syncedVars)
            {
                if (SyncedVars.Remove(syncedVar.Id))
                {
                    IsDirty = true;
                }
            }
        }

        public void AlertChange(SyncedVarBase syncedVar)
        {
            // Only vars whose Collection is this instance count. Track does not assign Collection,
            // so that link must be set elsewhere.
            if (syncedVar == null || syncedVar.Collection == null || syncedVar.Collection != this)
            {
                return;
            }
            IsDirty = true;
        }

        public override string ToString()
        {
            if (SyncedVars == null || SyncedVars.Count == 0)
            {
                // An empty collection yields null rather than "{}".
                return null;
            }

            var toSerialize = new Dictionary<string, object>(SyncedVars.Count);
            foreach (var syncedVar in SyncedVars.Values)
            {
                toSerialize[syncedVar.Id] = syncedVar.InternalValue;
            }

            return JsonConvert.SerializeObject(toSerialize);
        }

        /// <summary>
        /// JSON keys must match stored ids exactly. Unknown keys are ignored, and vars absent from
        /// the JSON keep their values and WasLoaded flag. Loading does not mark the collection
        /// dirty.
        /// </summary>
        public void LoadFromJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return;
            }

            var propertyMap = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
            foreach (var prop in propertyMap)
            {
                if (SyncedVars.TryGetValue(prop.Key, out var syncedVar))
                {
                    // Json.NET yields long, double or JArray values for an object target, so each
                    // var's Set override converts them back to its own type.
                    syncedVar.Set(prop.Value);
                    syncedVar.WasLoaded = true;
                    syncedVar.OnValueLoaded?.Invoke();
                }
            }
        }
    }
}
