// Stand-in for Addressables' Addressables class: loading assets and their locations by key or
// label, and releasing the handles.
//
// Assets come from Addressables.Catalog (host-side, see AddressablesCatalog). Operations finish
// when they are made, so IsDone is true at once, WaitForCompletion returns at once, and a Completed
// handler runs as soon as it is added. As in Unity, locations for an unknown key or label come back
// Succeeded with an empty list, and loading an asset under an unknown key fails with an
// InvalidKeyException, which is also logged.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.ResourceManagement;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;

namespace UnityEngine.AddressableAssets
{
    /// <summary>
    /// Loads from the catalog; every operation completes before it is returned.
    /// </summary>
    public static class Addressables
    {
        /// <summary>
        /// Host-side, not Unity's: the catalog loads read from.
        /// </summary>
        public static AddressablesCatalog Catalog { get; } = new AddressablesCatalog();

        public static ResourceManager ResourceManager { get; } = new ResourceManager();

        /// <summary>
        /// The locations of the assets under a key or label, of the given type (any when null);
        /// an empty list when none.
        /// </summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            IList<IResourceLocation> locations = Catalog.Find(key, type).Select(entry => entry.Location).ToList();
            return new AsyncOperationHandle<IList<IResourceLocation>>(new OperationState(AsyncOperationStatus.Succeeded, locations, null));
        }

        /// <summary>
        /// The first asset of type TObject under a key, label or location; fails with an
        /// InvalidKeyException when there is none.
        /// </summary>
        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var entry = Catalog.Find(key, typeof(TObject)).FirstOrDefault();
            if (entry == null)
            {
                var exception = new InvalidKeyException(key, typeof(TObject));
                Debug.LogException(exception);
                return new AsyncOperationHandle<TObject>(new OperationState(AsyncOperationStatus.Failed, null, exception));
            }
            return new AsyncOperationHandle<TObject>(new OperationState(AsyncOperationStatus.Succeeded, entry.Asset, null));
        }

        /// <summary>
        /// Invalidates the handle; its asset stays in the catalog.
        /// </summary>
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (handle.IsValid())
            {
                handle.Operation.Released = true;
            }
        }
    }
}
