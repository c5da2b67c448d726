/*
 * Loads every asset carrying one label through the asynchronous Addressables API and stores each
 * one in ResourceMap, keyed by its location's primary key. Populate first asks for the label's
 * locations. ProcessResourceLocations then starts one asset load per location and wraps those
 * loads in a group operation. Done marks the map Complete, raises OnAddressableMapLoadComplete and
 * releases the location and group handles. Right after starting each operation the code checks
 * IsDone, and if the operation has already finished it carries on directly instead of hooking
 * Completed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;


namespace IXNOREN.Utils
{
    /// <summary>
    /// Loads every asset under one label asynchronously and maps it by its location's primary key.
    /// Populate runs at most once per instance; Status moves NotStarted, InProgress, then Complete
    /// or Failed.
    /// </summary>
    public class AddressableMap<T> where T : class
    {
        /// <summary>
        /// Filled by the per-asset Completed callbacks, so entries appear one at a time while
        /// loading runs.
        /// </summary>
        public Dictionary<string, AddressableResource<T>> ResourceMap { get; } = new Dictionary<string, AddressableResource<T>>();
        public string Label { get; }
        public AddressableLoadStatus Status { get; private set; }

        public event Action<AddressableMap<T>> OnAddressableMapLoadComplete;
        
        // Keep track of handles for proper cleanup.
        private AsyncOperationHandle<IList<IResourceLocation>> ResourceLocationHandle;
        private AsyncOperationHandle<IList<AsyncOperationHandle>> GroupResourceAssignmentHandle;

        /// <summary>
        /// Captured at construction. It is null when the constructing thread has no synchronization
        /// context, and then the finalizer releases nothing.
        /// </summary>
        private readonly SynchronizationContext Context = SynchronizationContext.Current;

        public AddressableMap(string label)
        {
            Label = label;
        }

        /// <summary>
        /// The finalizer runs on the finalizer thread, so the release is posted back to the thread
        /// that made the map.
        /// </summary>
        ~AddressableMap() => Context?.Post(_ => Unload(), null);

        private void Unload()
        {
            // IsValid skips handles that were never set (still default) or were already released,
            // so Unload can run after Done and again from the finalizer.
            if (GroupResourceAssignmentHandle.IsValid())
            {
                Addressables.Release(GroupResourceAssignmentHandle);
            }

            if (ResourceLocationHandle.IsValid())
            {
                Addressables.Release(ResourceLocationHandle);
            }
        }

        public void Populate()
        {
            // Any status other than NotStarted, Failed included, turns later calls into no-ops, so
            // a retry needs a new instance.
            if (Status != AddressableLoadStatus.NotStarted)
            {
                return;
            }
            
            Status = AddressableLoadStatus.InProgress;

            ResourceLocationHandle = Addressables.LoadResourceLocationsAsync(Label, typeof(T));

            // The operation may already be finished when the call returns, and then it is handled
            // here directly.
            if (ResourceLocationHandle.IsDone)
            {
                Logger.Warning($"WOAH! Async resource location loading of {ResourceLocationHandle.Result.Count} items for label '{Label}' happened super fast. Before we could assign the callback kind of fast.");
                
                // Zero locations means nothing to load, so the map completes empty and the
                // completion event still fires.
                if (ResourceLocationHandle.Result.Count > 0)
                {
                    ProcessResourceLocations(ResourceLocationHandle.Result);
                }
                else
                {
                    Done();
                }
            }
            else
            {
                ResourceLocationHandle.Completed += OnLoadResourceLocationsAsyncComplete;
            }

        }

        private void OnLoadResourceLocationsAsyncComplete(AsyncOperationHandle<IList<IResourceLocation>> result)
        {
            // A null result ends loading as Failed, and the completion event is not raised.
            if (result.Result != null)
            {
                ProcessResourceLocations(result.Result);
            }
            else
            {
                Status = AddressableLoadStatus.Failed;
            }
        }

        private void ProcessResourceLocations(IList<IResourceLocation> resourceLocations)
        {
            var handles = new List<AsyncOperationHandle>();
            foreach (var location in resourceLocations)
            {
                var loadAssetHandle = Addressables.LoadAssetAsync<T>(location);
                // The closure captures this iteration's location and handle, because foreach
                // variables are fresh per iteration. Add throws if two locations share a primary
                // key.
                loadAssetHandle.Completed += (o) =>
                {
                    ResourceMap.Add(location.PrimaryKey, new AddressableResource<T>(o.Result, location, loadAssetHandle));
                };

                handles.Add(loadAssetHandle);
            }

            // The group operation completes once every handle in the list has completed, and that
            // drives the single Done call.
            GroupResourceAssignmentHandle = Addressables.ResourceManager.CreateGenericGroupOperation(handles);

            if (GroupResourceAssignmentHandle.IsDone)
            {
                Logger.Warning($"WOAH! Async resource loading for label '{Label}' happened super fast. Before we could assign the callback kind of fast.");
                // The handler ignores its argument, so default is passed.
                OnGroupResourceAssignmentAsyncComplete(default);
            }
            else
            {
                GroupResourceAssignmentHandle.Completed += OnGroupResourceAssignmentAsyncComplete;
            }
        }

        private void OnGroupResourceAssignmentAsyncComplete(AsyncOperationHandle<IList<AsyncOperationHandle>> result)
        {
            Done();
        }

        private void Done()
        {
            Status = AddressableLoadStatus.Complete;
            // Subscribers run before Unload, while the location and group handles are still held.
            OnAddressableMapLoadComplete?.Invoke(this);

            Unload();
        }
    }
}
