/*
 * Base for maps that load every asset under a set of labels and let subclasses turn each loaded
 * asset into a mapping. Populate calls the subclass's PopulateResources and moves Status to
 * LoadingComplete. AssignMappings then walks the SimpleAddressableCollection one resource at a
 * time and passes each to AssignMappingFromResource, after which OnDone sets Ready and raises
 * OnResourceMapReady. In SimpleAddressableCollection, Prepare gathers locations synchronously per
 * label, and LoadNextResource loads them in order, blocking on each one.
 */
using System;
using System.Linq;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Loads all assets of a collection and maps them; Status goes Invalid, LoadingInProgress,
    /// LoadingComplete, MappingInProgress, Ready. Populate is allowed again from Ready.
    /// </summary>
    public abstract class ResourceMapBase<T> where T : class
    {
        public event Action<ResourceMapBase<T>> OnResourceMapReady;

        public ResourceMapStatus Status { get; private set; }

        public bool Ready => Status == ResourceMapStatus.Ready;
        
        protected SimpleAddressableCollection<T> Resources { get; set; }
        
        public bool Populate()
        {
            if (Status != ResourceMapStatus.Invalid && Status != ResourceMapStatus.Ready)
            {
                return false;
            }
            
            // If PopulateResources throws, the exception propagates and Status stays at
            // LoadingInProgress, so later Populate calls return false.
            Status = ResourceMapStatus.LoadingInProgress;
            
            PopulateResources();
            
            Status = ResourceMapStatus.LoadingComplete;
            return true;
        }

        public bool AssignMappings()
        {
            if (Status != ResourceMapStatus.LoadingComplete)
            {
                return false;
            }
        
            Logger.Debug($"ResourceMapBase.AssignMappings ({GetType()})");

            Status = ResourceMapStatus.MappingInProgress;

            var loaded = 0;
            
            SimpleAddressableCollection<T>.LoadStatus status;
            // The loop ends only on Done. A failed load comes back as Loading with a null
            // resource, which is skipped and not counted.
            do
            {
                (status, AddressableResource<T> resource) = Resources.LoadNextResource();
                if (resource != null)
                {
                    // loaded counts only the resources for which the subclass reported a mapping.
                    loaded += AssignMappingFromResource(resource) ? 1 : 0;
                }
            } while (status != SimpleAddressableCollection<T>.LoadStatus.Done);
        
            Logger.Info($"Loaded {loaded} resources from the following labels: {string.Join(", ", Resources.Labels)}");
            OnDone();
            return true;
        }

        /// <summary>
        /// An override must call the base method to reach Ready and raise the event, because
        /// AssignMappings does neither itself.
        /// </summary>
        protected virtual void OnDone()
        {
            Logger.Debug($"ResourceMapBase.OnDone ({GetType()})");

            Status = ResourceMapStatus.Ready;
            OnResourceMapReady?.Invoke(this);
        }

        public void UnloadAll()
        {
            if (Resources == null)
            {
                return;
            }
            
            Logger.Debug($"ResourceMapBase.UnloadAll ({GetType()})");

            // Unloading clears each resource's reference and releases its handle, but leaves
            // Status and the collection unchanged.
            foreach (var resource in Resources.Resources)
            {
                resource.Unload();
            }
        }

        protected abstract void PopulateResources();
        protected abstract bool AssignMappingFromResource(AddressableResource<T> resource);
    }

    public sealed class SimpleAddressableCollection<T> where T : class
    {
        public enum LoadStatus
        {
            Loading,
            Done
        }
        
        public System.Collections.Generic.List<AddressableResource<T>> Resources { get; private set; } = new();
        public System.Collections.Generic.List<string> Labels { get; private set; } = new();

        /// <summary>
        /// Starts at -1 so the first LoadNextResource reads index 0. It only ever grows, so once
        /// Done is returned every later call returns Done too.
        /// </summary>
        private int LastLoadedIndex = -1;

        public SimpleAddressableCollection(params string[] labels)
        {
            Labels = new System.Collections.Generic.List<string>(labels);
        }

        /// <summary>
        /// A location found under two labels is added twice, and calling Prepare again appends a
        /// second copy of every entry.
        /// </summary>
        public void Prepare()
        {
            foreach (var label in Labels)
            {
                var resourceLocationAsyncOperation = UnityEngine.AddressableAssets.Addressables.LoadResourceLocationsAsync(label, typeof(T));
                // Blocks until this label's locations are known. The handle is released only after
                // the locations have been copied into resources.
                resourceLocationAsyncOperation.WaitForCompletion();

                foreach (var location in resourceLocationAsyncOperation.Result)
                {
                    Resources.Add(new AddressableResource<T>(location));
                }

                UnityEngine.AddressableAssets.Addressables.Release(resourceLocationAsyncOperation);
            }
        }

        public (LoadStatus, AddressableResource<T>) LoadNextResource()
        {
            // Example with three resources: successive calls return indices 0, 1 and 2, then Done
            // once the index reaches 3.
            LastLoadedIndex++;
            if (LastLoadedIndex >= Resources.Count)
            {
                return (LoadStatus.Done, null);
            }
            
            var resource = Resources[LastLoadedIndex];
            try
            {
                var loadAssetHandle = UnityEngine.AddressableAssets.Addressables.LoadAssetAsync<T>(resource.Address);
                loadAssetHandle.WaitForCompletion();
                resource.SetResourceAndHandle(loadAssetHandle.Result, loadAssetHandle);
            }
            catch (System.Exception e)
            {
                Logger.CatchMessage(e, "Caught exception while loading resource at " + resource.Address.PrimaryKey);
                return (LoadStatus.Loading, null);
            }

            return (LoadStatus.Loading, resource);
        }
    }
}
