using IXNOREN.AI;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;
using IXNOREN.Items;
using IXNOREN.UI;
using IXNOREN.World;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Labels = IXNOREN.Utils.Addressable.Labels;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Content that the rules' tests need and the shipped content lacks, made as the game's prefabs
    /// hold it: prefabs in the Addressables catalog under the labels their dictionaries load (scenes,
    /// entities, characters, items, a player), a flat world of known heights, and screens as the GUI
    /// prefabs hold them.
    /// </summary>
    internal static class GameContent
    {
        public const int WorldDimensions = 64;
        private const int SegmentDimensions = 32;
        private const float MaxHeight = 100f;
        private const float FlatHeight01 = 0.25f;

        /// <summary>
        /// A prefab registered in the catalog under the label its dictionary loads.
        /// </summary>
        public static GameObject AddPrefab(string key, string label)
        {
            GameObject prefab = EngineLoop.CreatePrefab(key);
            Addressables.Catalog.Add(key, prefab, label);
            return prefab;
        }

        /// <summary>
        /// A scene prefab, without a world generator unless given one.
        /// </summary>
        public static Scene AddScene(string id, GameObject worldGeneratorPrefab = null)
        {
            var scene = AddPrefab(id, Labels.Scenes.Label).AddComponent<Scene>();
            scene.Id = id;
            scene.WorldGeneratorPrefab = worldGeneratorPrefab;
            return scene;
        }

        /// <summary>
        /// An entity prefab with health (none when health is 0).
        /// </summary>
        public static T AddEntity<T>(string id, float health, EntitySet set = EntitySet.General, EntityType type = EntityType.Resource) where T : Entity
        {
            GameObject prefab = AddPrefab(id, Labels.Entities.Get(set));
            var entity = prefab.AddComponent<T>();
            entity.Id = id;
            entity.EntityType = type;
            prefab.AddComponent<EntityStats>().HealthBase = health;
            return entity;
        }

        /// <summary>
        /// A character as the game's character prefabs hold it: stats, state context, an inventory of
        /// the given size, a humanoid paper doll with both hands, and an AI when given a tree.
        /// </summary>
        public static T AddCharacter<T>(string id, int inventorySize = 4, params BehaviorDesigner.Runtime.Tasks.Task[] aiTasks) where T : CharacterEntity
        {
            var character = AddEntity<T>(id, 100, EntitySet.Characters, EntityType.Character);
            GameObject prefab = character.gameObject;
            prefab.AddComponent<CharacterStateContext>();
            prefab.AddComponent<Inventory>().StartSize = inventorySize;
            prefab.AddComponent<HumanoidPaperDoll>();
            foreach (PaperDollSlotType slot in new[] { PaperDollSlotType.HeldLeft, PaperDollSlotType.HeldRight })
            {
                var hand = new GameObject(slot.ToString());
                hand.transform.SetParent(prefab.transform);
                hand.AddComponent<EquipmentAttachPoint>().EquipmentSlot = slot;
            }
            if (aiTasks.Length > 0)
            {
                var tree = prefab.AddComponent<BehaviorDesigner.Runtime.BehaviorTree>();
                tree.Tasks.AddRange(aiTasks);
                tree.RestartWhenComplete = false;
                var ai = prefab.AddComponent<EntityAI>();
                ai.BehaviourTree = tree;
                character.AI = ai;
            }
            return character;
        }

        public static T AddItem<T>(string id, int stackSize, PaperDollSlotType equipSlot = PaperDollSlotType.None) where T : Item
        {
            GameObject prefab = AddPrefab(id, Labels.Items.Get(ItemSet.Generic));
            var descriptor = prefab.AddComponent<ItemDescriptor>();
            descriptor.Id = id;
            descriptor.Name = id;
            descriptor.StackSize = stackSize;
            descriptor.Equippable = equipSlot != PaperDollSlotType.None;
            descriptor.EquipSlot = equipSlot;
            return prefab.AddComponent<T>();
        }

        /// <summary>
        /// A player prefab (the shipped camera follows it).
        /// </summary>
        public static PlayerEntity AddPlayer(string id = "Player", int inventorySize = 4)
        {
            var player = AddCharacter<PlayerEntity>(id, inventorySize);
            player.gameObject.tag = "Player";
            return player;
        }

        /// <summary>
        /// A scene whose world generator makes one flat zone (at 25 of 0..100, 64 units in 2 x 2
        /// segments) of the shipped region and bakes it, for the rules that need known heights.
        /// </summary>
        public static void AddWorldScene(string id)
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

            Scene scene = AddScene(id, generatorPrefab);
            var wind = scene.gameObject.AddComponent<WindController>();
            wind.WindTrailPrefab = EngineLoop.CreatePrefab("WindTrail");
            wind.WindTrailPrefab.AddComponent<ParticleSystem>();
        }

        /// <summary>
        /// A screen as a GUI prefab holds it: hidden until opened, registered when constructed.
        /// </summary>
        public static T AddScreen<T>() where T : GuiScreenBehaviour
        {
            var screen = new GameObject(typeof(T).Name);
            screen.SetActive(false);
            return screen.AddComponent<T>();
        }
    }
}
