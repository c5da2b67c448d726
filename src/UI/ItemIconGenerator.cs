/*
 * Renders the icon of one item, chosen by ItemId, through the IconGenerator pipeline. Start takes
 * the item dictionary from the running GameManager, or creates and populates one when none exists.
 * Update waits for the dictionary to become ready before marking the generator ready. The rendered
 * object is the item's proxy prefab. The PNG is saved under a folder named after the item's type.
 */
using System.Collections.Generic;
using IXNOREN.Items;
using IXNOREN.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.UI
{
    public class ItemIconGenerator : IconGenerator
    {
        /// <summary>
        /// Static, so every instance shares the dictionary set by the last Start.
        /// </summary>
        private static ItemDictionary Items;


        public string ItemId;


        protected override string AdditionalGenerateInfo => "Clicking 'Generate' will create icons for all Buildables defined in the target set.\n\n" +
                                                            "The output icon will be saved to:\n\n" +
                                                            "\tAssets/ResourceGroups/Buildables/{BuildSet}/{BuildableName}Icon.png\n\n" +
                                                            "This icon should be set as the Buildable's icon and added to the Addressable pack, if not already in it.";


        private static List<string> AllItemIds => EditorAddressableList.ItemIds;

        private static bool ItemIdsNotLoaded => AllItemIds.Count == 0;


        protected void Start()
        {
            if (GameManager.Instance != null)
            {
                Items = GameManager.Instance.Items.ItemDictionary;
            }
            else
            {
                // We're running as a lone actor. This should only happen when we're editing the Icon Generator scene.
                Items = new();
                Items.Populate();
            }
        }

        protected override void Update()
        {
            base.Update();

            // AssignMappings is called each frame until the dictionary reports ready.
            if( !Items.Ready )
            {
                Items.AssignMappings();
                return;
            }

            if( !ReadyToGenerate )
            {
                ReadyToGenerate = true;
                Logger.Info("BuildableIconGenerator ready to generate icons.");
            }
        }

        protected override void PopulateRenderList()
        {
            // A fresh list is made first, so every error return below leaves nothing to render.
            ToRender = new List<GameObject>();

            var itemData = Items.GetMetadata(ItemId);

            if( itemData == null )
            {
                Logger.Error($"Failed to get metadata for item '{ItemId}'");
                return;
            }

            // The item's prefab is only read for its Item component, whose ProxyPrefab is the
            // object that gets instantiated and rendered.
            var item = itemData.PrefabResource.GetGameObject().GetComponent<Item>();

            if( item.ProxyPrefab == null )
            {
                Logger.Error($"No prefab proxy for item '{ItemId}', nothing to render for icon capture.");
                return;
            }

            ToRender.Add(item.ProxyPrefab);

            Logger.Info($"Rendering icon for '{ItemId}' ...");
        }

        protected override void SaveScreen(RenderTexture renderTexture)
        {
            var tex = new Texture2D(renderTexture.width, renderTexture.height);

            tex.ReadPixels(new( 0f, 0f, renderTexture.width, renderTexture.height ), 0, 0);
            tex.Apply();
            TextureUtils.SetBlackToNothing(tex);

            var descriptor = Items.GetDescriptor(ItemId);

            // The folder comes from the descriptor's Type and the file name from its Id with
            // "Icon" appended.
            var path = $"Assets/ResourceGroups/Items/{descriptor.Type}/";
            var filename = $"{descriptor.Id}Icon";

            TextureUtils.SavePng(tex, path, filename);
        }
    }
}
