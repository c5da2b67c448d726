/*
 * Editor component that keeps static dictionaries of addressable GameObjects, so tools can list
 * entity, item, ability, region, terrain layer and spawn pool ids. LoadResources either borrows
 * the GameManager's dictionaries when one exists, or builds new ones and Populates each. Update
 * then calls MapResources every frame, which moves each dictionary through its mapping until its
 * ready event fires. When every counted map has reported, Status becomes Ready. All state is
 * static and shared by every instance of the component.
 */
using UnityEngine;
using IXNOREN.Abilities;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.World;

namespace IXNOREN.Utils
{
    [ExecuteInEditMode]
    public sealed class EditorAddressableCache : IXNORENBehaviour
    {
        public enum CacheStatus
        {
            Uninitialized,
            Loading,
            Ready
        }
        
        public const string CacheNotReadyMessage =
            "No addressable resources are loaded. Please make sure an instance of the EditorAddressableCache component is attached to any GameObject in the scene. If necessary a manual cache refresh may be triggered via 'IXNOREN -> Refresh Cache'";
        public const string CacheLoadingMessage = "The addressable resource cache is loading. This item will be enabled when done.\nNote: sometimes it requires user input for Unity to update and complete the loading.";
        
        public static CacheStatus Status { get; private set; }
        /// <summary>
        /// Number of maps whose Populate returned true and that have not yet raised
        /// OnResourceMapReady.
        /// </summary>
        private static int LoadingCount;

        private static EntityDictionary Entities;
        private static ItemDictionary Items;
        private static AbilityDictionary Abilities;
        private static RegionDictionary Regions;
        private static TerrainLayerDictionary TerrainLayers;
        private static SpawnPoolDictionary SpawnPools;

        void Start()
        {
            if (Application.isPlaying)
            {
                // Disabling the component stops Update, so MapResources is not driven from here in
                // play mode.
                enabled = false;
            }
        }

        void Update()
        {
            MapResources();
        }

        void OnDestroy()
        {
            Status = CacheStatus.Uninitialized;
        }

        public static void LoadResources()
        {
            // A refresh already under way is not restarted, while Ready or Uninitialized allow a
            // new one.
            if (Status == CacheStatus.Loading)
            {
                return;
            }
            
            Logger.Info("Refreshing Editor Addressable Cache ...");

            Status = CacheStatus.Loading;
            LoadingCount = 0;

            // If we are in PlayMode grab the dictionaries from the GameManager so that we do not add duplicates to the dictionaries and consume additional RAM.
            if (GameManager.Instance != null)
            {
                Entities = GameManager.Instance.Entities.EntityDictionary;
                Items = GameManager.Instance.Items.ItemDictionary;
                Abilities = GameManager.Instance.Abilities.AbilityDictionary;
                Regions = GameManager.Instance.Regions.RegionDictionary;
                TerrainLayers = GameManager.Instance.Layers.LayerDictionary;
                SpawnPools = GameManager.Instance.Spawns.SpawnPoolDictionary;
                
                // The GameManager's dictionaries are reused as they are, so no loading or mapping
                // is started here and the cache is Ready at once.
                Status = CacheStatus.Ready;
                return;
            }

            Entities = new EntityDictionary();
            Items = new ItemDictionary();
            Abilities = new AbilityDictionary();
            Regions = new RegionDictionary();
            TerrainLayers = new TerrainLayerDictionary();
            SpawnPools = new SpawnPoolDictionary();

            TryPopulateGameObjectResourceMap(Entities, "Entities");
            TryPopulateGameObjectResourceMap(Items, "Items");
            TryPopulateGameObjectResourceMap(Abilities, "Abilities");
            TryPopulateGameObjectResourceMap(Regions, "Regions");
            TryPopulateGameObjectResourceMap(TerrainLayers, "TerrainLayers");
            TryPopulateGameObjectResourceMap(SpawnPools, "SpawnPools");
        }

        public static void MapResources()
        {
            if (Status != CacheStatus.Loading)
            {
                return;
            }
            
            // AssignMappings only does work in LoadingComplete, so calling this every frame maps
            // each dictionary once and returns false on later frames.
            Entities.AssignMappings();
            Items.AssignMappings();
            Abilities.AssignMappings();
            Regions.AssignMappings();
            TerrainLayers.AssignMappings();
            SpawnPools.AssignMappings();
        }

        private static void TryPopulateGameObjectResourceMap(ResourceMapBase<GameObject> goCache, string name)
        {
            var anythingLoading = false;
            try
            {
                Logger.Info($"Refreshing {name} addressable cache ...");
                // The subscription in finally comes after Populate returns. That is early enough,
                // because ResourceMapBase raises the ready event from AssignMappings, which
                // MapResources calls later.
                anythingLoading = goCache.Populate();
                Logger.Info($"... Finished refreshing {name} addressable cache.");
            }
            catch (System.Exception e)
            {
                // An exception leaves anythingLoading false, so the map is neither counted nor
                // subscribed.
                Logger.CatchMessage(e, $"Exception caught while refreshing {name} addressable cache.");
            }
            finally
            {
                if (anythingLoading)
                {
                    LoadingCount++;
                    goCache.OnResourceMapReady += OnResourceMapReady;
                }
            }
        }

        private static void OnResourceMapReady(ResourceMapBase<GameObject> map)
        {
            LoadingCount--;
            // Each map's loaded assets are released as soon as it reports ready.
            map.UnloadAll();

            // Example: with three maps counted, Status turns Ready on the third callback. The
            // count is then reset for the next refresh.
            if (LoadingCount <= 0)
            {
                Status = CacheStatus.Ready;
                LoadingCount = 0;
            }
        }
        
        public static System.Collections.Generic.List<string> GetAllEntityIds()
        {
            // Before any LoadResources call the dictionaries are null, so an empty list is
            // returned. The other id getters below behave the same way.
            return Entities?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
        
        public static System.Collections.Generic.List<string> GetAllItemIds()
        {
            return Items?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
        
        public static System.Collections.Generic.List<string> GetAllAbilityIds()
        {
            return Abilities?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
        
        public static System.Collections.Generic.List<string> GetAllRegionIds()
        {
            return Regions?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
        
        public static System.Collections.Generic.List<string> GetAllTerrainLayerIds()
        {
            return TerrainLayers?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
        
        public static System.Collections.Generic.List<string> GetAllSpawnPoolIds()
        {
            return SpawnPools?.GetAllIds() ?? new System.Collections.Generic.List<string>();
        }
    }
}
