/*
 * Holds one addressable asset together with its location and load handle, so it can be loaded
 * later, reloaded or released. An instance built from a location alone is not Ready until
 * SetResourceAndHandle or Load supplies a handle. Load blocks on WaitForCompletion, and Unload
 * drops the reference and releases the handle. GetGameObject reloads when the held GameObject has
 * been destroyed.
 */
using System.Threading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace IXNOREN.Utils
{
    public sealed class AddressableResource<T> where T : class
    {
        public IResourceLocation Address { get; private set; }

        public T Resource;

        private AsyncOperationHandle<T> Handle;

        /// <summary>
        /// Captured at construction so the finalizer can post Unload back to that thread. With no
        /// context the finalizer does nothing.
        /// </summary>
        private readonly SynchronizationContext Context = SynchronizationContext.Current;

        /// <summary>
        /// Ready means the handle is valid, not that Resource is non-null.
        /// </summary>
        public bool Ready => Handle.IsValid();

        public AddressableResource(T resource, IResourceLocation address, AsyncOperationHandle<T> handle)
        {
            Resource = resource;
            Address = address;
            Handle = handle;
        }

        public AddressableResource(IResourceLocation address)
        {
            Address = address;
        }

        ~AddressableResource()
        {
            Context?.Post(_ => Unload(), null);
        }

        public void SetResourceAndHandle(T resource, AsyncOperationHandle<T> handle)
        {
            Resource = resource;
            Handle = handle;
        }

        public GameObject GetGameObject()
        {
            // The type test passes for a destroyed Unity object, because its C# reference is still
            // non-null. The Unity == overload below then reports it as null, and that triggers a
            // forced reload.
            if (Resource is GameObject gameObject)
            {
                if (gameObject == null)
                {
                    // Must have been unloaded. Reload the asset and go from there.
                    var resource = Load(true);
                    gameObject = resource as GameObject;
                }

                return gameObject;
            }

            return null;
        }

        public GameObject InstantiateGameObject()
        {
            var go = GetGameObject();
            if (go != null)
            {
                return GameObject.Instantiate(go);
            }

            return null;
        }

        // Load directly from Addressables if not fetched yet. Use with caution, as this is a synchronous call and can cause hangs for big resources.
        public T Load(bool forceLoad)
        {
            // Without forceLoad, a valid handle returns the cached Resource. With forceLoad, the
            // old handle is released first so the old and new handles are not both held.
            if (Ready && !forceLoad)
            {
                return Resource;
            }

            Unload();
            
            Handle = Addressables.LoadAssetAsync<T>(Address);
            try
            {
                Resource = Handle.WaitForCompletion();
            }
            catch
            {
                // Any load failure leaves Resource null, while Handle still holds the failed
                // operation.
                Resource = default;
            }

            return Resource;
        }

        public void Unload()
        {
            Resource = default;
            
            if (Ready)
            {
                Addressables.Release(Handle);
            }
        }
    }
}
