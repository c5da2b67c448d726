// Host-side, not a Unity type: the catalog the Addressables stand-in loads from, in place of the
// content catalog that Unity builds from the project's addressable groups.
//
// At its first search it reads the project's catalog file, Content/catalog.json (AssetFiles), a list
// of {"address": ..., "labels": [...], "file": path under Content/}; an entry's file is read when
// its asset is first asked for. Tests may add their own entries:
//   Addressables.Catalog.Add("Prefabs/Forest.prefab", forestScenePrefab, "Scene");
// Each entry has a key (its address, also its location's PrimaryKey and InternalId), the asset, and
// any number of labels. Loads find entries by key or label. Clear drops every entry; the next search
// reads the catalog file again.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Assets by key and label, in the order added.
    /// </summary>
    public sealed class AddressablesCatalog
    {
        private readonly List<Entry> Entries = new List<Entry>();
        private bool FileRead;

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

            Entries.Add(new Entry(key, new HashSet<string>(labels ?? new string[0]), asset, null));
        }

        public void Clear()
        {
            Entries.Clear();
            FileRead = false;
        }

        /// <summary>
        /// Entries whose key or one of whose labels equals the key (or, for a location, the entry at
        /// that location), holding an asset of the given type (any type when null). A key of any
        /// other kind finds nothing.
        /// </summary>
        internal IEnumerable<Entry> Find(object key, Type type)
        {
            ReadFile();
            return Entries.Where(entry => entry.Matches(key) && (type == null || entry.Holds(type))).ToList();
        }

        private void ReadFile()
        {
            string catalog = Path.Combine(AssetFiles.ContentRoot, "catalog.json");
            if (FileRead || !File.Exists(catalog))
            {
                return;
            }
            FileRead = true;
            foreach (JObject entry in JArray.Parse(File.ReadAllText(catalog)))
            {
                var labels = new HashSet<string>(entry["labels"]?.Select(label => (string)label) ?? new string[0]);
                Entries.Add(new Entry((string)entry["address"], labels, null, Path.Combine(AssetFiles.ContentRoot, (string)entry["file"])));
            }
        }

        internal sealed class Entry
        {
            private readonly object Added;
            private readonly string File;

            public Entry(string key, HashSet<string> labels, object asset, string file)
            {
                Key = key;
                Labels = labels;
                Added = asset;
                File = file;
                Location = new ResourceLocationBase(key, key);
            }

            public string Key { get; }

            public HashSet<string> Labels { get; }

            /// <summary>
            /// The asset added, or the one read from the entry's file.
            /// </summary>
            public object Asset => Added ?? AssetFiles.LoadFile(File);

            public IResourceLocation Location { get; }

            /// <summary>
            /// True when the asset is of the type; a file's extension tells without reading it.
            /// </summary>
            public bool Holds(Type type)
            {
                Type fileType = File == null ? null : AssetFiles.AssetTypeOf(File);
                return fileType != null ? type.IsAssignableFrom(fileType) : type.IsInstanceOfType(Asset);
            }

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
