/*
 * Root behaviour of a scene prefab that builds and owns the world, environment, water, trackers,
 * clock and auto-saver, and drives them each frame. Initialize runs once, from Start or from
 * OnLoad, whichever comes first. Update applies stat modifications. LateUpdate advances the world
 * and trackers and, once Ready, queues the clock and wind state to the database at most once per
 * throttle window. Saving writes the world into the scene's save section and forces a database
 * update. Loading restores the world and then reads the clock back from the database. It also
 * handles player spawn and teleport events to connect camera references and request segment loads.
 */
using System;
using System.Linq;
using Pathfinding;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Entities;
using IXNOREN.Input;
using IXNOREN.Items;
using IXNOREN.SaveLoad;
using IXNOREN.Utils;
using IXNOREN.World;
using Object = UnityEngine.Object;
using static IXNOREN.World.Arda;

namespace IXNOREN
{
  [RequireComponent(typeof(EnvironmentalControls))]
  [RequireComponent(typeof(WaterManager))]
  public sealed class Scene : IXNORENBehaviour, ISaveable<SceneSection>
  {
    /// <summary>
    /// This throttle window limits how often unforced calls to UpdateSceneDatabaseRecord get past
    /// the IsThrottled check.
    /// </summary>
    public override bool ShouldThrottle => true;
    public override float ThrottleWait => 15.0f;
    
    public string Id;

    public bool IsMainScene { get; private set; }
    /// <summary>
    /// Reference to the <see cref="Arda"/> object anchor in the scene.
    /// </summary>
    public Arda World { get; private set; }

    [OdinSerialize] public EnvironmentalControls Environment { get; private set; }
    public WaterManager WaterManager { get; private set; }

    public EntitySceneTracker EntityTracker { get; private set; }
    
    public ItemSceneTracker ItemTracker { get; private set; }
    
    public EntityStatResolver EntityStats { get; private set; }

    [OdinSerialize] public Clock Clock { get; private set; }

    AutoSaver AutoSaver { get; set; }

    public GameObject WorldGeneratorPrefab;
    
    public bool Ready { get; set; }

    void Start()
    {
      Initialize();
    }

    void Initialize()
    {
      // Don't initialize more than once
      if (World != null)
        return;

      // When a player spawns, update the game manager meta data
      Systems.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
      // These handlers are subscribed after the guard, so a scene reached through both Start and
      // OnLoad registers each one only once.
      Systems.Entities.Events.PlayerTeleportedEvent += OnPlayerTeleported;

      // Initialization order MATTERS here! Do not reorder code if you can't understand it!
      World = new Arda(this);

      // Initialize main game object components
      try
      {
        // Initialize box environment
        Environment = gameObject.GetComponent<EnvironmentalControls>();
        Environment.Initialize(this);

        // Initialize water manager
        WaterManager = gameObject.GetComponent<WaterManager>();
        WaterManager.Initialize(this);

        // Register the primary ocean plane used for infinite water
        WaterManager.RegisterPrimaryInfiniteBody(gameObject.GetComponentInChildren<WaterPlane>());
      }
      catch (Exception exception)
      {
        // A failure is logged and initialization carries on, so the trackers, clock and auto-saver
        // are still created even if Environment or WaterManager was left incomplete.
        Logger.CatchMessage(exception, $"Failed to initialize environmental components of scene.");
      }
      
      // Scene tracking systems
      EntityTracker = EntityTracker ?? new EntitySceneTracker(this);
      EntityStats = EntityStats ?? new EntityStatResolver(this);
      ItemTracker = ItemTracker ?? new ItemSceneTracker(this);

      Clock = gameObject.GetOrAddComponent<Clock>();
      Clock.Initialize(this);

      // Every scene gets an AutoSaver here, and it registers for terraform events by itself on a
      // later frame.
      AutoSaver = gameObject.GetOrAddComponent<AutoSaver>();
    }

    public void SetIsMainScene(bool isMainScene)
    {
      IsMainScene = isMainScene;
    }

    void Update()
    {
      EntityStats.ProcessModifications();
    }

    /// <summary>
    /// Late update callback
    /// </summary>
    void LateUpdate()
    {
      World.OnUpdate();
      
      // Both trackers advance by Time.fixedDeltaTime, the fixed physics step length, not by the
      // duration of this frame.
      EntityTracker.OnUpdate(Time.fixedDeltaTime);
      ItemTracker.OnUpdate(Time.fixedDeltaTime);

      UpdateSceneDatabaseRecord(force: false);
    }

    public int SceneTid { get; private set; } = -1;

    /// <summary>
    /// Unforced calls return until Ready is set and then pass at most once per throttle window; a
    /// forced call skips only the throttle check, not the Ready check.
    /// </summary>
    void UpdateSceneDatabaseRecord(bool force)
    {
      if (!Ready)
        return;
      
      if (!force && IsThrottled())
        return;

      // Cache the scene ID to avoid database lookups
      if (SceneTid == -1)
        SceneTid = SceneLookup.GetTid(Id);
      
      // The update is queued rather than run here, so the database row catches up later; save
      // metadata is then refreshed as a non-first save.
      Systems.Database.CommandPool.EnqueueCommand(new UpdateSceneCommand(SceneTid,
                                                                    Clock.TotalElapsed, Clock.Rate,
                                                                    Environment.Wind.LocalWindDirection.x,
                                                                    Environment.Wind.LocalWindDirection.y,
                                                                    Environment.Wind.LocalWindSpeed,
                                                                    Environment.Wind.LocalWindStrength));

      Systems.Saves.Metadata.OnSave(false);
    }

    #region Save/Load

    /// <summary>
    /// Overwrites the section's Id with this scene's Id and stores the world through
    /// SaveUtils.SafeSave. It then forces a database update, so the clock and wind are recorded
    /// with the file even inside a throttle window.
    /// </summary>
    public void OnSave(SceneSection saveSection, int slot, string sceneId, SaveAction saveAction)
    {
      using var timed = new TimedSection("Scene.OnSave");
      
      saveSection.Id = Id;

      saveSection.Arda = SaveUtils.SafeSave(saveSection.Arda, World, slot, sceneId, saveAction);
      
      UpdateSceneDatabaseRecord(force: true);
    }
    
    /// <summary>
    /// Id is taken from the save before Initialize, so the database read afterwards uses the saved
    /// id; Initialize does nothing if Start already ran.
    /// </summary>
    public void OnLoad(SceneSection saveSection, int slot, string sceneId)
    {
      Id = saveSection.Id;
      
      Initialize();

      World.OnLoad(saveSection.Arda, slot, sceneId);
      
      EnqueueSceneLoadFromDatabase();
    }

    void EnqueueSceneLoadFromDatabase()
    {
      // Read clock information straight from the database, not the frozen save
      var command = new GetSceneCommand(Id);
      // Runs synchronously, so the clock is set before OnLoad returns; on failure the clock keeps
      // whatever value it already had.
      Systems.Database.RunCommandsImmediate(command);
      
      if (!command.HasFailed)
      {
        var result = command.GetResult();
        Clock.Set((float)result.clock_elapsed);
        Clock.Rate = result.clock_rate;
      }
      else
      {
        Logger.Error("Failed to load scene from database.");
      }
    }

    #endregion Save/Load

    #region Events and Callbacks

    /// <summary>
    /// Callback that's notified when the player spawns from their save/load. Here we connect the player
    /// and camera references.
    /// </summary>
    void OnPlayerSpawned(Entities.PlayerEntity player, string sceneId)
    {
      Systems.PlayerData.Player = player;
      Systems.PlayerData.PlayerId = player.InstanceGuid;
      Systems.PlayerData.PlayerGo = player.gameObject;
      Systems.PlayerData.PlayerController = player.GetComponent<PlayerController>();
      player.name = "Player Entity";

      // Each spawn event instantiates a new camera from the PlayerCamera prefab, aims it at the
      // player object just stored, and matches it to the player's current rotation.
      var cameraGo = Object.Instantiate(UnityEngine.Resources.Load<GameObject>("Prefabs/General/PlayerCamera"));
      Systems.PlayerData.PlayerCamera = cameraGo.GetComponent<Camera>();
      Systems.PlayerData.PlayerCameraGo = cameraGo;
      Systems.PlayerData.PlayerCameraController = cameraGo.GetComponent<CameraController>();
      Systems.PlayerData.PlayerCameraController.Target = GameManager.Instance.PlayerData.PlayerGo;
      Systems.PlayerData.PlayerCameraController.OverrideRotation(player.gameObject.transform.rotation);
    }

    /// <summary>
    /// Checks the destination against the near, medium and far segment trackers and asks the scene
    /// loader to refresh only the tiers not already in memory; if all three hold it, nothing is
    /// requested. Example: with near and medium loaded and far missing, the call is
    /// UpdateScene(false, false, true).
    /// </summary>
    void OnPlayerTeleported(Entities.Entity player, Vector3 from, Vector3 to)
    {
      var nearTracker = World.SegmentTracker.Get(WorldSegmentDistance.Near);
      var mediumTracker = World.SegmentTracker.Get(WorldSegmentDistance.Medium);
      var farTracker = World.SegmentTracker.Get(WorldSegmentDistance.Far);

      var isNearInMemory = nearTracker.IsSegmentInMemory(to.x, to.z);
      var isMediumInMemory = mediumTracker.IsSegmentInMemory(to.x, to.z);
      var isFarInMemory = farTracker.IsSegmentInMemory(to.x, to.z);

      if (isNearInMemory && isMediumInMemory && isFarInMemory)
        return;

      Systems.SceneLoader.UpdateScene(!isNearInMemory, !isMediumInMemory, !isFarInMemory);
    }

    #endregion Events and Callbacks
  }
}
