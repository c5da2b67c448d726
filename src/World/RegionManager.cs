/*
 * Owns the RegionDictionary for the region system. Initialize starts populating it, Update assigns
 * its mappings on any frame where its status is LoadingComplete, and Shutdown unloads it.
 */
using IXNOREN.Utils;

namespace IXNOREN.World
{
	public sealed class RegionManager : IXNORENBehaviour, ISystemManager
	{
		public RegionDictionary RegionDictionary { get; } = new RegionDictionary();
		
		public bool IsReady => RegionDictionary?.Ready ?? false;

		public bool Initialize()
		{
			RegionDictionary.Populate();
			return true;
		}

		public void PostInitialize() { }	

		public bool Shutdown()
		{
			RegionDictionary.UnloadAll();
			return true;
		}

		private void Update()
		{
			if (RegionDictionary.Status == ResourceMapStatus.LoadingComplete)
			{
				RegionDictionary.AssignMappings();
			}
		}
	}
}
