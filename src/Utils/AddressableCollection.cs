using System;
using System.Collections.Generic;
using System.Linq;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Wrapper around a collection of AddressableMaps, which are maps from strings to AddressableResources
    /// </summary>
    public class AddressableCollection<T> where T : class
    {
        public event Action<AddressableCollection<T>> OnAddressableCollectionLoadComplete;

        public bool Ready { get; private set; }
        public List<string> Labels { get; private set; }

        private bool Populating { get; set; }

        private Dictionary<string, AddressableMap<T>> LabelMap = new();
        private Dictionary<string, bool> CompletionMap = new();

        /// <summary>
        /// Construct a new collection with the provided labels. Note that this will not start
        /// loading any resources, so you must call Populate() once ready to kick off loading
        /// </summary>
        /// <param name="labels">The labels asscociated with the resources to fetch</param>
        public AddressableCollection(params string[] labels)
        {
            // Duplicate labels collapse to one map entry, while Labels still lists them twice.
            foreach (var label in labels)
            {
                CompletionMap[label] = false;
                LabelMap[label] = new AddressableMap<T>(label);
            }

            Labels = new List<string>(labels);
        }

        /// <summary>
        /// Kick off the async process to load these Resources.
        /// </summary>
        public void Populate()
        {
            // Guards against starting the loads twice; the handlers are subscribed only on the
            // first call.
            if (Ready || Populating)
                return;

            Populating = true;

            foreach (var map in LabelMap)
            {
                map.Value.OnAddressableMapLoadComplete += OnAddressableMapComplete;
                map.Value.Populate();
            }
        }

        /// <summary>
        /// This is an OnComplete callback for one of the internal AddressableMaps. When all maps
        /// are ready, this collection is ready.
        /// </summary>
        /// <param name="completedMap">The map that's complete</param>
        private void OnAddressableMapComplete(AddressableMap<T> completedMap)
        {
            Logger.Info($"Partial addressable collection loaded (AddressableMap {completedMap.Label})");

            // A map reporting completion more than once is harmless since the flag is simply set
            // again.
            CompletionMap[completedMap.Label] = true;

            // Check if everything is done loading
            foreach (var keyVal in CompletionMap)
            {
                if (!keyVal.Value)
                    return;
            }

            // With no labels no map ever completes, so the collection never becomes Ready.
            Ready = true;
            Populating = false;

            OnAddressableCollectionLoadComplete?.Invoke(this);
        }

        /// <summary>
        /// Fetches the AddressableMap asscociated with the provided label (null if label doesn't exist or not ready).
        /// </summary>
        /// <param name="label">The label to fetch</param>
        /// <returns>The AddressableMap asscociated with the label</returns>
        public AddressableMap<T> GetMap(string label)
        {
            // Returns null while loading even for a known label, so callers cannot read partly
            // loaded maps.
            if (!Ready || !LabelMap.ContainsKey(label))
                return null;

            return LabelMap[label];
        }

        /// <summary>
        /// Fetches a list of all AddressableMaps in this collection
        /// </summary>
        /// <returns>A list of AddressableMaps (an empty list if not ready)</returns>
        public List<AddressableMap<T>> GetAllMaps()
        {
            if (!Ready)
                return new List<AddressableMap<T>>();

            return LabelMap.Values.ToList();
        }

        /// <summary>
        /// Fetches a list of all AddressableResources across all maps in this collection
        /// </summary>
        /// <returns>A list of AddressableResources (an empty list if not ready)</returns>
        public List<AddressableResource<T>> GetAllResources()
        {
            var resources = new List<AddressableResource<T>>();

            if (!Ready)
                return resources;

            foreach (var keyVal in LabelMap)
            {
                resources.AddRange(keyVal.Value.ResourceMap.Values);
            }

            return resources;
        }
    }
}
