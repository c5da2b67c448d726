/*
 * Starts play in a chosen scene for testing. Once the game manager is ready, it can clear save
 * slot 0, records where and as what the player spawns, and loads StartScene. The spawn settings
 * come from the inspector fields and are copied into GameManager's InitialSpawnDescriptor before
 * the scene load.
 */
#nullable enable
using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.Game
{
    public sealed class TestGameBootstrap : GameBootstrapBase
    {
        public string StartScene = null!;
        public string? StartZone;
        public string? StartRegion;
        public string PlayerResourceId = "Player/Default";
        public bool ClearSaveSlot = true;
        public bool ForceStartOnLand = true;

        void Start()
        {
            // Handles a manager that is already Ready by the time Start runs, by running the setup
            // directly instead of through the ready event.
            if (GameManager.Instance.Ready)
                OnGameManagerReady();
        }

        protected override void OnGameManagerReady()
        {
            if (ClearSaveSlot)
            {
                GameManager.Instance.Saves.DeleteSave(0);
            }
            
            // The descriptor is assigned before LoadScene, so it is in place when the scene load
            // begins.
            GameManager.Instance.InitialSpawnDescriptor = new PlayerSpawnDescriptor
            {
                PlayerResourceId = PlayerResourceId,
                StartScene = StartScene,
                StartZone = StartZone,
                StartRegion = StartRegion,
                ForceStartOnLand = ForceStartOnLand
            };
            
            //Load the initial scene, which is defined in this bootstrap
            GameManager.Instance.LoadScene(StartScene);
        }
        
        private static List<string> AllRegionIds => EditorAddressableList.RegionIds;
        private static bool         RegionIdsNotLoaded => AllRegionIds.Count == 0;

        private static List<string> AllZoneIds => EditorAddressableList.WorldZoneIds;
        private static bool         ZoneIdsNotLoaded => AllZoneIds.Count == 0;

        private static List<string> AllSceneIds => EditorAddressableList.SceneIds;
        private static bool         SceneIdsNotLoaded => AllSceneIds.Count == 0;
    }
}
