// Host-side, not a Unity type: the catalog the Addressables stand-in loads from, in place of the
// content catalog that Unity builds from the project's addressable groups.
//
// The host (or the game's content) fills it before the game loads:
//   Addressables.Catalog.Add("Prefabs/Forest.prefab", forestScenePrefab, "Scene");
// Each entry has a key (its address, also its location's PrimaryKey and InternalId), the asset, and
// any number of labels. Loads find entries by key or label; an empty catalog finds nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Assets by key and label, in the order added.
    /// </summary>
    public sealed class AddressablesCatalog
    {
        private readonly List<Entry> Entries = new List<Entry>();

        /// <summary>
        /// Adds an asset under a key (its address) with the given labels.
        /// </summary>
        public void Add(string key, object asset, params string[] labels)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("An addressable entry needs a key", nameof(key));
            }
            if (asset == null)
            {
                throw new ArgumentNullException(nameof(asset));
            }

            Entries.Add(new Entry(key, new HashSet<string>(labels ?? new string[0]), asset));
        }

        public void Clear()
        {
            Entries.Clear();
        }

        /// <summary>
        /// Entries whose key or one of whose labels equals the key (or, for a location, the entry at
        /// that location), holding an asset of the given type (any type when null). A key of any
        /// other kind finds nothing.
        /// </summary>
        internal IEnumerable<Entry> Find(object key, Type type)
        {
            return Entries.Where(entry => entry.Matches(key) && (type == null || type.IsInstanceOfType(entry.Asset)));
        }

        internal sealed class Entry
        {
            public Entry(string key, HashSet<string> labels, object asset)
            {
                Key = key;
                Labels = labels;
                Asset = asset;
                Location = new ResourceLocationBase(key, key);
            }

            public string Key { get; }

            public HashSet<string> Labels { get; }

            public object Asset { get; }

            public IResourceLocation Location { get; }

            public bool Matches(object key)
            {
                switch (key)
                {
                    case IResourceLocation location:
                        return location.InternalId == Key;
                    case string name:
                        return name == Key || Labels.Contains(name);
                    default:
                        return false;
                }
            }
        }
    }
}
