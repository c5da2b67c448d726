using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	public sealed class BuildableDictionaryData : IResourceDictionaryData
	{
		/// <summary>
		/// The sharedDescriptor used as a reference to build each buildable.
		/// </summary>
		public BuildableDescriptor Descriptor;

		/// <summary>
		/// The prefab.
		/// </summary>
		public AddressableResource<GameObject> PrefabResource;

		/// <summary>
		/// Returns whether the prefab is loaded. The descriptor is only looked up while the
		/// resource is not yet ready.
		/// </summary>
		public bool Refresh()
		{
			if (PrefabResource == null)
			{
				return false;
			}

			if (!PrefabResource.Ready)
			{
				GameObject prefab = PrefabResource.GetGameObject();
				Descriptor = prefab?.GetComponent<BuildableDescriptor>();
			}

			return PrefabResource.Ready;
		}
	}
}
