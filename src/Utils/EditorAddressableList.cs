using System.Collections.Generic;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Id lists for the inspector's dropdowns. Entity, item, region, terrain layer and spawn pool
    /// ids come from the EditorAddressableCache; audio, scene and world zone ids from the running
    /// game's systems. A list is empty while its source is not loaded, which the dropdowns report
    /// as "not loaded". Weather profile ids have no source yet: WeatherProfileDictionary keeps its
    /// ids to itself, so that list stays empty.
    /// </summary>
    public static class EditorAddressableList
    {
        public static List<string> EntityIds => EditorAddressableCache.GetAllEntityIds();

        public static List<string> ItemIds => EditorAddressableCache.GetAllItemIds();

        public static List<string> RegionIds => EditorAddressableCache.GetAllRegionIds();

        public static List<string> TerrainLayerIds => EditorAddressableCache.GetAllTerrainLayerIds();

        public static List<string> SpawnPoolIds => EditorAddressableCache.GetAllSpawnPoolIds();

        public static List<string> AudioIds => GameManager.Instance?.Audio?.AudioDictionary?.GetAllIds() ?? new List<string>();

        public static List<string> SceneIds => GameManager.Instance?.Scenes?.SceneDictionary?.GetAllIds() ?? new List<string>();

        public static List<string> WorldZoneIds => GameManager.Instance?.World?.ZoneMap?.GetAllZoneIds() ?? new List<string>();

        public static List<string> WeatherProfileIds => new List<string>();
    }
}
