using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;
using IXNOREN.World;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace IXNOREN.Tests
{
    /// <summary>
    /// The least content a scene needs to load as the game loads it: a scene prefab labelled "Scene"
    /// whose world generator makes one flat zone and bakes it, one region with its terrain layer and
    /// texture, the terrain mesh template and material the segments load, the player entity the
    /// loader spawns and the camera that follows it.
    /// </summary>
    internal static class WorldContent
    {
        public const int WorldDimensions = 64;
        public const int SegmentDimensions = 32;
        public const float MaxHeight = 100f;
        public const float FlatHeight01 = 0.25f;

        /// <summary>
        /// Adds the scene's content to the catalog and resources; returns the GameManager prefab to
        /// start it with (the start's, its layer manager holding the terrain textures).
        /// </summary>
        public static GameObject AddScene(string id)
        {
            GameObject generatorPrefab = EngineLoop.CreatePrefab("WorldGenerator");
            var generator = generatorPrefab.AddComponent<WorldGenerator>();
            generator.Context = generatorPrefab.AddComponent<WorldGenerationContext>();
            generator.Context.WorldDimensions = WorldDimensions;
            generator.Context.SegmentDimensions = SegmentDimensions;
            generator.Context.TerrainResolution = 1;
            generator.Context.MinimumTerrainHeight = 0f;
            generator.Context.MaximumTerrainHeight = MaxHeight;
            generator.Context.DefaultRegion = "Grassland";

            var zoneObject = new GameObject("Zone");
            zoneObject.transform.SetParent(generatorPrefab.transform);
            var zone = zoneObject.AddComponent<WorldZoneGenerator>();
            zone.Id = "Plain";
            zone.ZoneDimensions = WorldDimensions;
            zone.MinimumTerrainHeight = 0f;
            zone.MaximumTerrainHeight = MaxHeight;
            // Clamped and Set copy the module's heights into the zone without the GPU blend.
            var flat = zoneObject.AddComponent<WGTerrainHeightFlatModule>();
            flat.Value = FlatHeight01;
            flat.ScaleMode = ScaleMode.Clamped;
            flat.BlendMode = BlendMode.Set;
            var sync = zoneObject.AddComponent<WGSyncHeightmaps>();
            sync.UpdateTerrainHeights = true;
            sync.UpdateTerrainMeshes = true;
            zoneObject.AddComponent<WGBakeTerrainModule>();

            GameObject region = EngineLoop.CreatePrefab("Grassland");
            var regionDescriptor = region.AddComponent<RegionDescriptor>();
            regionDescriptor.Id = "Grassland";
            regionDescriptor.BaseLayerId = regionDescriptor.LowSteepnessLayerId = regionDescriptor.HighSteepnessLayerId = "Grass";
            Addressables.Catalog.Add("Regions/Grassland", region, "Regions");
            GameObject layer = EngineLoop.CreatePrefab("Grass");
            var layerView = layer.AddComponent<TerrainLayerView>();
            layerView.Descriptor.Id = "Grass";
            layerView.Descriptor.SurfaceDescriptor.TerrainTextureId = "Grass";
            Addressables.Catalog.Add("TerrainLayers/Grass", layer, "TerrainLayers");

            GameObject meshTemplate = EngineLoop.CreatePrefab("TerrainMeshTemplate");
            var mesh = meshTemplate.AddComponent<TerrainMesh>();
            mesh.HighResolution = new GameObject("High", typeof(MeshFilter), typeof(MeshRenderer));
            mesh.HighResolution.transform.SetParent(meshTemplate.transform);
            mesh.LowResolution = new GameObject("Low", typeof(MeshFilter), typeof(MeshRenderer));
            mesh.LowResolution.transform.SetParent(meshTemplate.transform);
            EngineLoop.RegisterResource(TerrainMesh.PrefabTemplatePath, meshTemplate);
            EngineLoop.RegisterResource("Materials/TerrainRFloat", new Material((Shader)null));

            GameObject player = EngineLoop.CreatePrefab("Player");
            player.tag = "Player";
            var playerEntity = player.AddComponent<PlayerEntity>();
            playerEntity.Id = "Player/Default";
            playerEntity.IsStatic = false;
            player.AddComponent<CharacterStateContext>();
            Addressables.Catalog.Add("Entities/Player", player, "Entities_Player");

            GameObject camera = EngineLoop.CreatePrefab("PlayerCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            EngineLoop.RegisterResource("Prefabs/General/PlayerCamera", camera);

            GameObject scenePrefab = EngineLoop.CreatePrefab(id);
            var wind = scenePrefab.AddComponent<WindController>();
            wind.WindTrailPrefab = EngineLoop.CreatePrefab("WindTrail");
            wind.WindTrailPrefab.AddComponent<ParticleSystem>();
            var scene = scenePrefab.AddComponent<Scene>();
            scene.Id = id;
            scene.WorldGeneratorPrefab = generatorPrefab;
            Addressables.Catalog.Add("Scenes/" + id, scenePrefab, "Scene");

            GameObject gameManager = Example.Program.BuildGameManagerPrefab();
            var textures = gameManager.AddComponent<TerrainTextures>();
            var texture = new Texture2D(4, 4);
            textures.Textures.Add(new TerrainTexture { Id = "Grass", Albedo = texture, Normal = texture, Roughness = texture, Occlusion = texture, SlopeAdjustment = texture });
            gameManager.GetComponent<TerrainLayerManager>().TerrainTextures = textures;
            return gameManager;
        }
    }
}
