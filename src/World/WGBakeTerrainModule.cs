/*
 * A world-generation step whose Generate walks every terrain segment covered by the current zone.
 * For each found segment it builds the material's splat textures and the layer maps from the
 * region map. When debug output is enabled it saves intermediate textures and the zone's final
 * heightmap as PNGs. Setup, TearDown and Apply do nothing.
 */
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.World
{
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
            // Baking runs before the heightmap debug save, so the saved image is the zone's state
            // after this module.
            this.BakeTerrainMaterial();

            // The filename includes the current scope index, so each module's output can be told
            // apart.
            if (this.Context.GenerateDegubOutputTextures)
                TextureUtils.DebugSavePng
                    (
                        this.Zone.HeightMapTexture,
                        filename: $"Module{this.Context.WorldGenerator.Status.CurrentScopeIndex}_BakeTerrain_FinalHeightmap"
                    );
        }

        private void BakeTerrainMaterial()
        {
            // Zone-local segment indices are offset by the zone origin to address the global
            // terrain grid.
            for (int z = 0; z < this.Zone.ZoneSegmentDimensions; z++)
            {
                for (int x = 0; x < this.Zone.ZoneSegmentDimensions; x++)
                {
                    // Results that are not TerrainSegment are skipped.
                    TerrainSegment terrain = Systems.World.Terrain.GetTerrainByIndex(
                        x + this.Zone.OriginSegmentOffsetX,
                        z + this.Zone.OriginSegmentOffsetZ,
                        clamp: false
                    ) as TerrainSegment;

                    // Null covers both a missing segment and a result of another type.
                    if (terrain != null)
                    {
                        // The splat map is built before the layer maps for each segment.
                        this.BuildSplatMap(terrain);
                        this.BuildTerrainLayers(terrain);

                        if (this.Context.GenerateDegubOutputTextures)
                            TextureUtils.DebugSaveHeightmapToPng(terrain.GetHeights(), $"Terrain_{terrain.TerrainGridIndexX}_{terrain.TerrainGridIndexZ}_Heightmap");
                    }
                }
            }
        }

        private void BuildSplatMap(TerrainSegment terrain)
        {
            // The material's type picks the splat format: TerrainMaterial gets TerrainSplatMap,
            // and anything else gets the RFloat variant. Both branches build and then Apply.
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
                TextureUtils.DebugSavePng(terrain.TerrainMaterial.SplatMap, "Splat");
        }

        private void BuildTerrainLayers(TerrainSegment terrain)
        {
            // Layer maps are built from the region map for this segment's grid position across all
            // registered layers.
            List<TerrainLayerMap> layerMaps = Systems.World.RegionMap.BuildTerrainLayerMaps(terrain.TerrainGridIndexX, terrain.TerrainGridIndexZ, Systems.Layers);

            foreach (TerrainLayerMap layerMap in layerMaps)
            {
                // Null entries in the returned list are skipped rather than set on the terrain.
                if (layerMap == null)
                    continue;

                // Each map is set individually on the segment's layers.
                terrain.TerrainLayers.SetTerrainLayerMap(layerMap);

                if (this.Context.GenerateDegubOutputTextures)
                    TextureUtils.DebugSavePng(TextureUtils.ColorArrayToTexture(layerMap.Pixels), $"Data_{layerMap.LayerDescriptor.Id}");
            }
        }
    }
}
