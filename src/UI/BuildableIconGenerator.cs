/*
 * Renders an icon for every buildable in TargetSet by feeding their prefabs to the IconGenerator
 * pipeline. Start takes the entity and buildable dictionaries from the running GameManager, or
 * creates and populates new ones when none exists. Update keeps calling AssignMappings until the
 * entities are ready. After that it fills the buildable dictionary once and marks the generator
 * ready. SaveScreen writes each captured frame as a PNG named after the rendered entity's Id.
 */
using System.Collections.Generic;
using IXNOREN.Build;
using IXNOREN.Entities;
using IXNOREN.Utils;
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.UI
{
    public class BuildableIconGenerator : IconGenerator
    {
        /// <summary>
        /// Static, so every instance shares the dictionaries set by whichever Start ran last.
        /// </summary>
        private static EntityDictionary    Entities;
        private static BuildableDictionary Buildables;


        public BuildSet   TargetSet;


        protected override string AdditionalGenerateInfo => "Clicking 'Generate' will create icons for all Buildables defined in the target set.\n\n" +
                                                            "The output icon will be saved to:\n\n" +
                                                            "\tAssets/ResourceGroups/Buildables/{BuildSet}/{BuildableName}Icon.png\n\n" +
                                                            "This icon should be set as the Buildable's icon and added to the Addressable pack, if not already in it.";


        protected void Start()
        {
            if (GameManager.Instance != null)
            {
                Entities   = GameManager.Instance.Entities.EntityDictionary;
                Buildables = GameManager.Instance.Build.BuildableDescriptors;
            }
            else
            {
                // We're running as a lone actor. This should only happen when we're editing the Icon Generator scene.

                Entities = new();
                Buildables = new();

                Entities.Populate();
            }
        }

        protected override void Update()
        {
            base.Update();

            // Buildables are filled only after the entity dictionary is ready, because Populate
            // takes the entities as input.
            if( !Entities.Ready )
            {
                Entities.AssignMappings();
                return;
            }

            if( !ReadyToGenerate )
            {
                Buildables.Populate(Entities);
                ReadyToGenerate = true;
                Logger.Info("BuildableIconGenerator ready to generate icons.");
            }
        }

        protected override void PopulateRenderList()
        {
            // A new list replaces ToRender, so an empty set leaves nothing to render and base
            // Update never selects a target.
            var all = Buildables.GetAllBuildableEntitiesInSet(TargetSet);
            ToRender = new List<GameObject>();

            if( all.Count == 0 )
            {
                Logger.Warning($"BuildableDictionary is empty for set '{TargetSet}'");
                return;
            }

            foreach( var buildable in all )
                ToRender.Add( buildable.PrefabResource.GetGameObject() );

            Logger.Info($"Rendering icons for {ToRender.Count} buildables ...");
        }

        protected override bool ShouldFlipZ()
        {
            // Reads the flag from the instantiated target. When true, the base class mirrors the
            // camera offset in x and z.
            return Target.GetComponent<BuildableDescriptor>().FlipIconZ;
        }

        protected override void SaveScreen(RenderTexture renderTexture)
        {
            // The texture matches the render texture's size, so ReadPixels copies the full frame
            // from the origin.
            var tex = new Texture2D(renderTexture.width, renderTexture.height);

            tex.ReadPixels(new( 0f, 0f, renderTexture.width, renderTexture.height ), 0, 0);
            tex.Apply();
            TextureUtils.SetBlackToNothing(tex);

            var rootEntity     = Target.GetComponent<Entity>();
                var descriptor = Target.GetComponent<BuildableDescriptor>();
            // The file name comes from the Entity component's Id, e.g. Id "Wall" gives
            // Assets/ResourceGroups/Entities/WallIcon.png.
            var path       = $"Assets/ResourceGroups/Entities/{rootEntity.Id}Icon.png";

            TextureUtils.SavePng(tex, path);
        }
    }
}
