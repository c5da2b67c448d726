/*
 * Owns the game's core systems. On start it creates shared services, loads options and saves,
 * finds the manager components on this object and queues them for initialization in a fixed order.
 * FixedUpdate advances that chain one step at a time until every system reports ready; it then
 * runs each post-initialize pass, sets Ready, raises the ready event, and from then on ticks the
 * delayed-action queue. Update turns pause requests into pause or resume events. After Quit, once
 * the database command pool is empty, it shuts the systems down, starting with the database, and
 * exits.
 */
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using Unity.Profiling;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace IXNOREN
{
	[RequireComponent(typeof(IXNOREN.SceneManager))]
	[RequireComponent(typeof(IXNOREN.Input.InputManager))]
	[RequireComponent(typeof(IXNOREN.Build.BuildManager))]
	[RequireComponent(typeof(IXNOREN.Entities.EntityManager))]
	[RequireComponent(typeof(IXNOREN.Entities.SpawnManager))]
	[RequireComponent(typeof(IXNOREN.Items.ItemManager))]
	[RequireComponent(typeof(IXNOREN.Abilities.AbilityManager))]
	[RequireComponent(typeof(IXNOREN.World.RegionManager))]
	[RequireComponent(typeof(IXNOREN.World.TerrainLayerManager))]
	[RequireComponent(typeof(IXNOREN.Database.DatabaseManager))]
	[RequireComponent(typeof(IXNOREN.SaveLoad.SceneLoader))]
	public class GameManager : MonoBehaviour
	{
		public delegate void OnPause();
		public delegate void OnResume();
		public delegate void OnGameManagerReady();

		public Texture2D DebugTexturePeek;

		public const string GameName = "IXNOREN";

		/// <summary>
		/// Starts systems strictly one at a time. Each Tick either calls Initialize on the current
		/// system or, once that system reports IsReady, moves on to the next, so no system starts
		/// before the previous one is ready. The bool in each pair records whether Initialize has
		/// already been called.
		/// </summary>
		private class SystemChainIntialization
		{
			private int Current;
			private List<(ISystemManager, bool)> Systems = new();
			public bool AllInitialized { get; private set; }

			public void Add(ISystemManager system)
			{
				Systems.Add((system, false));
			}

			public bool Tick()
			{
				// Reaching the end marks completion, even for an empty chain. With N systems this
				// takes at least 2N+1 ticks, because starting a system and advancing past it use
				// separate ticks.
				if (Current >= Systems.Count)
				{
					AllInitialized = true;
					return true;
				}

				var (system, initialized) = Systems[Current];
				// A null entry is logged, and the chain does not move past it on this tick or any
				// later one.
				if (system == null)
				{
					Logger.Error($"System at index {Current} in initialization chain is null!");
					return false;
				}

				if (!initialized)
				{
					Logger.Info($"Initializing core system {system.GetType().Name} ...");
					system.Initialize();

					Systems[Current] = (system, true);
				}
				else if (system.IsReady)
				{
					Logger.Info($"... Initialized core system {system.GetType().Name}. ({Current + 1} / {Systems.Count})");
					Current++;
				}
				return false;
			}

			public void PostInitialize()
			{
				// Runs only after every system is ready, in the order the systems were added.
				foreach (var (system, _) in Systems)
				{
					system.PostInitialize();
				}
			}
		}

		public static GameManager Instance;

		/// <summary>
		/// Valid only after OnApplicationStart has set Instance and Scenes; World below uses
		/// null-conditional access instead.
		/// </summary>
		public static Scene MainScene => Instance.Scenes.Main;

		//
		// Public fields and properties ...
		//

		public SaveManager Saves { get; private set; }
		public SceneManager Scenes { get; private set; }
		public IXNOREN.Input.InputManager Input { get; private set; }
		public Audio.AudioManager Audio { get; private set; }
		public Build.BuildManager Build { get; private set; }
		public World.Terraform.TerraformManager Terraform { get; private set; }
		public UI.GuiManager Gui => UI.GuiManager.Instance;
		public Abilities.AbilityManager Abilities { get; private set; }
		public Items.ItemManager Items { get; private set; }
		public Entities.EntityManager Entities { get; private set; }
		public Combat.CombatManager Combat { get; private set; }
		public Entities.SpawnManager Spawns { get; private set; }
		public World.RegionManager Regions { get; private set; }
		public World.TerrainLayerManager Layers { get; private set; }
		public World.WeatherProfileManager WeatherProfiles { get; private set; }
		public PlayerInput UnityPlayerInput => gameObject.GetComponent<PlayerInput>();
		public World.Arda World => Scenes?.Main?.World;
		public Database.DatabaseManager Database { get; private set; }
		public SaveLoad.SceneLoader SceneLoader { get; private set; }
		public PlayerMetadata PlayerData { get; private set; } = new();
		public DelayedActionQueue DelayedActions { get; private set; } = new();
		public System.Random Random { get; private set; }
		public Utils.ThreadPool Threads { get; private set; }
		public Utils.LocalizedStrings LocalizedStrings { get; private set; }
		public General.Rendering.RenderEvents RenderEvents { get; private set; }
		public General.Rendering.EffectPrefabLookup EffectLookup { get; private set; }

		public bool Paused { get; private set; }
		private bool RequestedPauseMode { get; set; }
		public bool Ready { get; private set; }
		public float TimeOfGameStart { get; private set; }

		public PlayerSpawnDescriptor InitialSpawnDescriptor { get; set; }

		public bool IsQuitting { get; private set; }

		private SystemChainIntialization ChainInitializer;

		//
		// Public events ...
		//

		public event OnPause PauseEvent;
		public event OnResume ResumeEvent;
		public event OnGameManagerReady GameManagerReadyEvent;

		//
		// Public methods ...
		//

		public void OnApplicationStart()
		{
			// Ready is the only guard, so calls after initialization has completed return at once.
			if (Ready)
			{
				return;
			}

			Instance = this;
			Random = new();
			Threads = new(64);
			RenderEvents = new();

			// Passing the component keeps its GameObject and all the manager components on it
			// alive across scene loads, including the title-screen load after a failure.
			DontDestroyOnLoad(this);
			Logger.AddListener(new Logging.UnityLoggerListener());
			Logger.AddListener(new Logging.FileLoggerListener());

			// Application.Quit does not stop this method, so the rest of the setup still runs in
			// this call.
			if (!Utils.SystemRequirements.MeetsSystemRequirements())
			{
				Logger.Fatal($"System does not meet requirements.");
				Application.Quit();
			}

			if (!Threads.TryBuild())
			{
				Logger.Error($"Failed to construct general thread pool.");
				Application.Quit();
			}

			// Options load before the systems are looked up, so the all-options event raised by
			// Load reaches only handlers that are already subscribed.
			GameOptions.Load();
			LocalizedStrings = Utils.LocalizedStrings.TryLoad();

			Saves = new SaveManager();
			Saves.Populate();

			// Each lookup searches this object and its children, and a missing component yields
			// null.
			Scenes = gameObject.GetComponentInChildren<IXNOREN.SceneManager>();
			Input = gameObject.GetComponentInChildren<IXNOREN.Input.InputManager>();
			Build = gameObject.GetComponentInChildren<IXNOREN.Build.BuildManager>();
			Audio = gameObject.GetComponentInChildren<IXNOREN.Audio.AudioManager>();
			Terraform = gameObject.GetComponentInChildren<World.Terraform.TerraformManager>();
			Entities = gameObject.GetComponentInChildren<Entities.EntityManager>();
			Combat = gameObject.GetComponentInChildren<IXNOREN.Combat.CombatManager>();
			Spawns = gameObject.GetComponentInChildren<Entities.SpawnManager>();
			Items = gameObject.GetComponentInChildren<Items.ItemManager>();
			Abilities = gameObject.GetComponentInChildren<Abilities.AbilityManager>();
			Regions = gameObject.GetComponentInChildren<World.RegionManager>();
			Layers = gameObject.GetComponentInChildren<World.TerrainLayerManager>();
			WeatherProfiles = gameObject.GetComponentInChildren<World.WeatherProfileManager>();
			Database = gameObject.GetComponentInChildren<Database.DatabaseManager>();
			SceneLoader = gameObject.GetComponentInChildren<SaveLoad.SceneLoader>();
			EffectLookup = gameObject.GetComponentInChildren<General.Rendering.EffectPrefabLookup>();

			// The add order is the initialization order: Scenes starts first and Database last,
			// and each waits until everything before it is ready.
			ChainInitializer = new SystemChainIntialization();
			ChainInitializer.Add(Scenes);
			ChainInitializer.Add(Input);
			ChainInitializer.Add(Audio);
			ChainInitializer.Add(Build);
			ChainInitializer.Add(Terraform);
			ChainInitializer.Add(Abilities);
			ChainInitializer.Add(Items);
			ChainInitializer.Add(Entities);
			ChainInitializer.Add(Combat);
			ChainInitializer.Add(Spawns);
			ChainInitializer.Add(Regions);
			ChainInitializer.Add(Layers);
			ChainInitializer.Add(WeatherProfiles);
			// Gui comes from GuiManager.Instance rather than a child lookup; if that is null at
			// this point, the chain stops at this entry.
			ChainInitializer.Add(Gui);
			ChainInitializer.Add(Database);

			RegisterEvents();
		}

		private void RegisterEvents()
		{
			Scenes.Events.SceneLoadFailedEvent += OnSceneLoadFailed;
		}

		public void Quit()
		{
			Saves.SaveGame(SaveLoad.SaveAction.Runtime);
			// This only marks the shutdown; Update completes it on the first frame where the
			// database command pool is empty.
			IsQuitting = true;
		}

		public void RequestPause(bool pause)
		{
			// The request is applied on the next Update, so several calls in one frame collapse to
			// the last value, and events fire only when the state actually changes.
			RequestedPauseMode = pause;
		}

		private void SetRequestedPauseMode()
		{
			if (Paused == RequestedPauseMode)
			{
				return;
			}

			Paused = RequestedPauseMode;

			if (Paused)
			{
				PauseEvent?.Invoke();
			}
			else
			{
				ResumeEvent?.Invoke();
			}
		}

		private void Update()
		{
			SetRequestedPauseMode();

			// Shutdown is deferred until queued database commands have drained; the database shuts
			// down first and Scenes last, and then the application exits.
			if (IsQuitting && Database.CommandPool.IsEmpty)
			{
				Database.Shutdown();
				Gui.Shutdown();
				WeatherProfiles.Shutdown();
				Layers.Shutdown();
				Regions.Shutdown();
				Combat.Shutdown();
				Entities.Shutdown();
				Spawns.Shutdown();
				Items.Shutdown();
				Abilities.Shutdown();
				Terraform.Shutdown();
				Build.Shutdown();
				Audio.Shutdown();
				Input.Shutdown();
				Scenes.Shutdown();
				Application.Quit();
			}
		}

		private void FixedUpdate()
		{
			// AllInitialized is set by a chain Tick, so post-initialization runs on the fixed step
			// after that. Until Ready, delayed actions are not ticked and keep waiting.
			if (!Ready)
			{
				if (IsReadyNow())
				{
					ChainInitializer.PostInitialize();
					Ready = true;
					GameManagerReadyEvent?.Invoke();
				}
				else
				{
					ChainInitializer.Tick();
				}
				return;
			}

			DelayedActions.Tick();
		}

		private bool IsReadyNow()
		{
			if (ChainInitializer == null)
			{
				return false;
			}

			return ChainInitializer.AllInitialized;
		}

		public void LoadScene(string sceneId)
		{
			SceneLoader.StartLoad(sceneId);
		}

		private void OnSceneLoadFailed(string sceneId, string reason)
		{
			// Loads the title scene directly through Unity rather than through SceneLoader. The
			// message box and menu mode are queued two delayed-action ticks later, and those ticks
			// run on FixedUpdate.
			UnityEngine.SceneManagement.SceneManager.LoadScene("TitleScreen");
			DelayedActions.Enqueue(() =>
			{
				UI.MessageBox.Create("Scene Loading Failed", reason);
				Input.SetMenuModeActive(true);
			}, 2);
		}
	}
}
