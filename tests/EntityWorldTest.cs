using IXNOREN.AI;
using IXNOREN.Entities;
using IXNOREN.Entities.State.Character;
using IXNOREN.Input;
using IXNOREN.Items;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace IXNOREN.Tests
{
    /// <summary>
    /// Base of the entity, item, build, combat and AI tests: makes the least content the game's
    /// dictionaries load (prefabs in the Addressables catalog under their labels) and starts play in
    /// a scene made as the scene loader makes it, without terrain.
    /// </summary>
    public abstract class EntityWorldTest : EngineTest
    {
        protected const string SceneId = "TestScene";

        protected GameManager Game { get; private set; }

        protected Scene World => Game.Scenes.Main;

        /// <summary>
        /// A prefab registered in the catalog under the label its dictionary loads.
        /// </summary>
        protected static GameObject AddPrefab(string key, string label)
        {
            GameObject prefab = EngineLoop.CreatePrefab(key);
            Addressables.Catalog.Add(key, prefab, label);
            return prefab;
        }

        /// <summary>
        /// An entity prefab with health (none when health is 0).
        /// </summary>
        protected static T AddEntity<T>(string id, float health, EntitySet set = EntitySet.General, EntityType type = EntityType.Resource) where T : Entity
        {
            GameObject prefab = AddPrefab(id, "Entities_" + set);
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
        protected static T AddCharacter<T>(string id, int inventorySize = 4, params BehaviorDesigner.Runtime.Tasks.Task[] aiTasks) where T : CharacterEntity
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

        protected static T AddItem<T>(string id, int stackSize, PaperDollSlotType equipSlot = PaperDollSlotType.None) where T : Item
        {
            GameObject prefab = AddPrefab(id, "Items_Generic");
            var descriptor = prefab.AddComponent<ItemDescriptor>();
            descriptor.Id = id;
            descriptor.Name = id;
            descriptor.StackSize = stackSize;
            descriptor.Equippable = equipSlot != PaperDollSlotType.None;
            descriptor.EquipSlot = equipSlot;
            return prefab.AddComponent<T>();
        }

        /// <summary>
        /// The player prefab and the camera the scene gives a spawned player.
        /// </summary>
        protected static PlayerEntity AddPlayer(int inventorySize = 4)
        {
            var player = AddCharacter<PlayerEntity>("Player", inventorySize);
            player.gameObject.tag = "Player";
            GameObject camera = EngineLoop.CreatePrefab("PlayerCamera");
            camera.AddComponent<Camera>();
            camera.AddComponent<CameraController>();
            EngineLoop.RegisterResource("Prefabs/General/PlayerCamera", camera);
            return player;
        }

        /// <summary>
        /// Starts the game, then does what the scene loader does before generation: makes the scene
        /// from its prefab, sets it main, creates and syncs the save database, and lays out a world of
        /// 64 x 64 units in 2 x 2 segments (as WorldGenerator.Rebuild does) with no terrain.
        /// </summary>
        protected Scene StartInScene()
        {
            GameObject scenePrefab = AddPrefab(SceneId, "Scene");
            scenePrefab.AddComponent<Scene>().Id = SceneId;

            Game = StartGame();
            Scene scene = Game.Scenes.GetOrCreateScene(SceneId);
            Game.Scenes.SetMainScene(SceneId);
            Game.Database.TriggerDatabaseCreation();
            Game.Database.TriggerDatabaseSync();
            EngineLoop.RunFrame();
            scene.World.Rebuild(64, 2, 0f, 100f, null);
            return scene;
        }

        protected Entity Spawn(string id, float x = 0f, float z = 0f)
        {
            Entity entity = Game.Entities.SpawnEntity(id, new Vector3(x, 0f, z), Quaternion.identity, Vector3.one);
            EngineLoop.RunFrame();
            return entity;
        }

        public override void Dispose()
        {
            // Lets the game's jobs (the database's among them) finish before the engine goes and the
            // data folder is emptied for the next test.
            Game?.Threads.Sync();
            base.Dispose();
        }
    }
}
