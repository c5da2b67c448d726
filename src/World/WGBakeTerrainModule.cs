using IXNOREN.Utils;

namespace IXNOREN.World
{
    /// <summary>
    /// Bakes splat and layer textures for every segment in the zone. Setup, TearDown and Apply do
    /// nothing.
    /// </summary>
    public sealed class WGBakeTerrainModule : WGModuleBase
    {
        public override string Name => "Bake Terrain";

        public override void Setup()
        {
        }

        public override void TearDown()
        {
        }

        public override void Apply()
        {
        }

        public override void Generate()
        {
            this.BakeTerrainMaterial();

            if (this.Context.GenerateDegubOutputTextures)
                TextureUtils.DebugSavePng
                    (
                        this.Zone.HeightMapTexture,
                        filename: $"Module{this.Context.WorldGenerator.Status.CurrentScopeIndex}_BakeTerrain_FinalHeightmap"
                    );
        }

        private void BakeTerrainMaterial()
        {
            for (int z = 0; z < this.Zone.ZoneSegmentDimensions; z++)
            {
                for (int x = 0; x < this.Zone.ZoneSegmentDimensions; x++)
                {
                    // createNew asks for missing segments to be created. Results that are not
                    // TerrainSegment are skipped.
                    TerrainSegment terrain = Systems.World.Terrain.GetTerrainByIndex(
                        x + this.Zone.OriginSegmentOffsetX,
                        z + this.Zone.OriginSegmentOffsetZ,
                        createNew: true
                    ) as TerrainSegment;

                    if (terrain != null)
                    {
                        this.BuildSplatMap(terrain);
                        this.BuildTerrainLayers(terrain);

                        if (this.Context.GenerateDegubOutputTextures)
                            this.SaveTerrainDebugTexture(terrain);
                    }
                }
            }
        }

        private void BuildSplatMap(TerrainSegment terrain)
        {
            // A TerrainMaterial gets the standard splat map and any other material gets the RFloat
            // variant. Both then call Apply.
            if (terrain.TerrainMaterial is TerrainMaterial)
            {
                TerrainSplatMap splatMap = Systems.World.RegionMap.BuildTerrainSplatMap(terrain.TerrainGridIndexX, terrain.TerrainGridIndexZ);
                terrain.TerrainMaterial.BuildTextures(splatMap);
                terrain.TerrainMaterial.Apply();
            }
            else
            {
                TerrainSplatMapRFloat splatMap = Systems.World.RegionMap.BuildTerrainSplatMapRFloat(terrain.TerrainGridIndexX, terrain.TerrainGridIndexZ);
                terrain.TerrainMaterial.BuildTextures(splatMap);
                terrain.TerrainMaterial.Apply();
            }

            if (this.Context.GenerateDegubOutputTextures)
                this.SaveTerrainDebugTexture(terrain.TerrainMaterial.ControlTextureR, "Splat_R");

            if (this.Context.GenerateDegubOutputTextures)
                this.SaveTerrainDebugTexture(terrain.TerrainMaterial.ControlTextureG, "Splat_G");

            if (this.Context.GenerateDegubOutputTextures)
                this.SaveTerrainDebugTexture(terrain.TerrainMaterial.ControlTextureB, "Splat_B");

            if (this.Context.GenerateDegubOutputTextures)
                this.SaveTerrainDebugTexture(terrain.TerrainMaterial.ControlTextureA, "Splat_A");
        }

        private void BuildTerrainLayers(TerrainSegment terrain)
        {
            // Null layer maps are skipped, so a layer can be absent for a segment.
            TerrainLayerMap[] layerMaps = Systems.World.RegionMap.BuildTerrainLayerMaps(terrain.TerrainGridIndexX, terrain.TerrainGridIndexZ, Systems.Layers);

            foreach (TerrainLayerMap layerMap in layerMaps)
            {
                if (layerMap == null)
                    continue;

                terrain.TerrainLayers.SetTerrainLayerMap(layerMap);

                if (this.Context.GenerateDegubOutputTextures)
                    this.SaveTerrainDebugTexture(layerMap.LayerTexture, $"Data_{layerMap.LayerItem.Id}");
            }
        }
    }
}
