using NotNull = JetBrains.Annotations.NotNullAttribute;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.UI;

#if UNITY_EDITOR
using Sirenix.OdinInspector;
#endif

namespace IXNOREN.Audio
{
    public sealed class InterfaceAudioController : IXNORENBehaviour
    {
        public string ItemPickedUp;
        public string ItemDropped;
        public string ItemEquipped;
        public string ItemUnequipped;
        public string ItemConsumed;
        public string ItemCrafted;

        public string BuildSuccess;
        public string BuildFailed;

        public string ButtonHovered;
        public string ButtonClicked;

        public string ElementDragged;

        public string MenuOpened;
        public string MenuClosed;

        public void Initialize()
        {
            Systems.Items.Events.ItemPickedUpEvent += OnItemPickedUp;
            Systems.Items.Events.ItemDroppedEvent += OnItemDropped;
            Systems.Items.Events.ItemEquippedEvent += OnItemEquipped;
            Systems.Items.Events.ItemUnequippedEvent += OnItemUnequipped;

            Systems.Build.Events.BuildableBuiltEvent += OnBuildableBuilt;
            Systems.Build.Events.BuildableBuildFailedEvent += OnBuildableBuildFailed;

            Systems.Scenes.Events.SceneLoadedEvent += OnSceneLoaded;
            Systems.Scenes.Events.SceneUnloadedEvent += OnSceneUnloaded;

            GuiManager.Instance.Events.GuiButtonControllerHoveredEvent += OnGuiButtonControllerHovered;
            GuiManager.Instance.Events.GuiButtonControllerClickedEvent += OnGuiButtonControllerClicked;
            Systems.PauseEvent += OnPauseMenuOpened;
            Systems.ResumeEvent += OnPauseMenuClosed;
        }

        private AudioResource GetAudio(string audioId)
        {
            if (string.IsNullOrEmpty(audioId))
            {
                return null;
            }

            return GameManager.Instance.Audio.AudioDictionary.GetAudioResource(audioId);
        }

        private void OnSceneLoaded(string sceneId, bool isMainScene)
        {
            if (!isMainScene)
            {
                return;
            }

            var world = Systems.Scenes.GetScene(sceneId)?.World;
            if (world?.Events != null)
            {
                world.Events.TerraformFailedEvent += OnTerraformFailed;
            }
        }

        private void OnSceneUnloaded(string sceneId, bool isMainScene)
        {
            var world = Systems.Scenes.GetScene(sceneId)?.World;
            if (world?.Events != null)
            {
                world.Events.TerraformFailedEvent -= OnTerraformFailed;
            }
        }

        private void OnItemPickedUp(Item item, System.Guid entityId, bool isPlayer)
        {
            if (!isPlayer)
            {
                return;
            }

            Systems.Audio.PlayAudio(GetAudio(ItemPickedUp), AudioCategory.Interface);
        }

        private void OnItemDropped(Item item, System.Guid entityId, bool isPlayer)
        {
            if (!isPlayer)
            {
                return;
            }

            Systems.Audio.PlayAudio(GetAudio(ItemDropped), AudioCategory.Interface);
        }

        private void OnItemEquipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (!paperDoll.Entity.IsPlayer)
            {
                return;
            }
            if (!SceneReady())
            {
                // Filter out initial load of save data.
                return;
            }
            
            Systems.Audio.PlayAudio(GetAudio(ItemEquipped), AudioCategory.Interface);
        }

        private void OnItemUnequipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (!paperDoll.Entity.IsPlayer)
            {
                return;
            }

            Systems.Audio.PlayAudio(GetAudio(ItemUnequipped), AudioCategory.Interface);
        }
        
        private void OnBuildableBuilt(string buildableId, System.Guid entityInstanceGuid, Vector3 position)
        {
            Systems.Audio.PlayAudio(GetAudio(BuildSuccess), AudioCategory.Interface);
        }

        private void OnBuildableBuildFailed(string buildableId, Vector3 position)
        {
            Systems.Audio.PlayAudio(GetAudio(BuildFailed), AudioCategory.Interface);
        }

        private void OnTerraformFailed(World.Terraform.TerraformMode mode,
                                       bool outOfRange,
                                       bool tooSteep,
                                       bool isBlocked,
                                       Entity source)
        {
            if (!source.IsPlayer)
            {
                return;
            }
            
            Systems.Audio.PlayAudio(GetAudio(BuildFailed), AudioCategory.Interface);
        }

        private void OnGuiButtonControllerHovered(ButtonController button, string buttonId)
        {
            if (!button.isActiveAndEnabled)
            {
                return;
            }

            Systems.Audio.PlayAudio(GetAudio(ButtonHovered), AudioCategory.Interface);
        }

        private void OnGuiButtonControllerClicked(ButtonController button, string buttonId)
        {
            if (!button.isActiveAndEnabled)
            {
                return;
            }

            Systems.Audio.PlayAudio(GetAudio(ButtonClicked), AudioCategory.Interface);
        }

        private void OnPauseMenuOpened()
        {
            Systems.Audio.PlayAudio(GetAudio(MenuOpened), AudioCategory.Interface);
        }

        private void OnPauseMenuClosed()
        {
            Systems.Audio.PlayAudio(GetAudio(MenuClosed), AudioCategory.Interface);
        }

        private static List<string> AllAudioIds => Utils.EditorAddressableList.AudioIds;
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
    }
}
