
/*
 * Does all its work in Apply, where it stitches all terrains and then synchronises terrain data,
 * in that order; Setup, TearDown and Generate are empty.
 */
namespace IXNOREN.World {
    public sealed class WGTerrainHeightStitchModule : WGModuleBase
	{
		public override string Name
		{
			get { return "Stitch Terrain"; }
		}

		public override void Setup()
		{
            
		}

		public override void TearDown()
		{

		}

		public override void Generate()
		{
			
		}

		public override void Apply()
		{
			Systems.World.Terrain.StitchAll();
			Systems.World.Terrain.SyncTerrainData();
		}
	}
}
