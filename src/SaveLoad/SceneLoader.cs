using System.Collections.Generic;
using System.Diagnostics;
using IXNOREN.Database;

namespace IXNOREN.SaveLoad
{
    /// <summary>
    /// Asynchronous loading behavior for world scenes. This behavior lives on GameManager indefinitely, listening for requests
    /// to load scenes, either via new async load requests via <see cref="StartLoad"/>, or the simpler <see cref="UpdateScene" /> for
    /// scenes already loaded. This component updates the generation/load to track its progress.
    /// </summary>
    public sealed partial class SceneLoader : IXNORENBehaviour
    {
        /// <summary>
        /// Only true for the brief window after Finished is set; once the processor completes,
        /// FixedUpdate resets the stage to NotStarted, so IsReady goes false again.
        /// </summary>
        public bool IsReady => CurrentStage == LoadStageType.Finished;
        public LoadStageType CurrentStage { get; private set; } = LoadStageType.NotStarted;
        public float TotalProgress { get; private set; } = 0F;

        /// <summary>
        /// Cleared back to null by HandleFinished; a non-null value means a disk load or generation
        /// is in progress.
        /// </summary>
        private string SceneToLoad { get; set; } = null;

        //Debug timer for load tracking
        private Stopwatch LoadTimer { get; set; } = null;
        //Setup a list of when and how long each stage of loading takes
        private List<LoadStage> LoadStages = new List<LoadStage>();

        private SaveFile Save;
        private Scene WorkingScene;

        public IXNOREN.World.WorldGenerator WorldGenerator { get; private set; } = null;

        private SceneProcessorBase SceneProcessor { get; set; } = null;
        /// <summary>
        /// Minimum real time, in seconds, each stage stays current before the processors move on,
        /// so every stage is visible on a progress display.
        /// </summary>
        private float ArtificialWait = 0.5F;
        private float ArtificialWaitEnd;

        /// <summary>
        /// Has a saved scene name, so try to load it
        /// </summary>
        /// <param name="sceneId"></param>
        public bool StartLoad(string sceneId)
        {
            // Only one load at a time; the stage returns to NotStarted only after the running
            // processor completes.
            if (CurrentStage != LoadStageType.NotStarted)
            {
                Logger.Error($"Requested to begin loading '{sceneId}' but already loading scene '{SceneToLoad}'");
                return false;
            }
            // Stage timings are indexed by the LoadStageType value, so the list is rebuilt before
            // any SetProgress call writes into it.
            ResetLoadStages();
            LoadTimer = Stopwatch.StartNew();
            SceneToLoad = sceneId;
            Logger.Info($"Begin loading scene '{SceneToLoad}' ...");
            // Must come after LoadTimer is started, because SetProgress reads ElapsedMilliseconds.
            SetProgress(LoadStageType.LoadContentsFromDisk, 0F);

            try
            {
                PrepareSceneLoad();
            }
            catch (System.InvalidOperationException exception)
            {
                // A scene that can't be made ends the load here, so a new StartLoad is accepted,
                // and the failure is announced to the GameManager.
                SceneProcessor = null;
                SetProgress(LoadStageType.NotStarted, 0F);
                Systems.Scenes.Events.TriggerSceneLoadFailed(sceneId, exception.Message);
                return false;
            }

            return true;
        }

        private void ResetLoadStages()
        {
            LoadStages = new List<LoadStage>();
            // One entry per enum value from 0 through Finished, so LoadStages[(int)stage] stays
            // valid for every stage up to Finished.
            for (int i = 0; i <= (int)LoadStageType.Finished; i++)
            {
                LoadStages.Add(new LoadStage
                {
                    Stage = (LoadStageType)i,
                    StageStartTime = -1L
                });
            }
        }

        /// <summary>
        /// Update scene without loading it
        /// </summary>
        /// <param name="waitForNear">Wait for near entities to be loaded?</param>
        /// <param name="waitForMedium">Wait for medium entities to be loaded?</param>
        /// <param name="waitForFar">Wait for far entities to be loaded?</param>
        public bool UpdateScene(bool waitForNear, bool waitForMedium, bool waitForFar)
        {
            // Unlike StartLoad this leaves LoadTimer as it was, and SetProgress reads it on every
            // stage change, so a timer must already exist from an earlier StartLoad.
            if (CurrentStage != LoadStageType.NotStarted)
            {
                return false;
            }
            ResetLoadStages();
            SetProgress(LoadStageType.UpdateScene, 0F);
            SceneProcessor = new SceneUpdateProcessor(this, waitForNear, waitForMedium, waitForFar);
            return true;
        }

        private void SetProgress(LoadStageType stage, float progress)
        {
            // Setting the same stage twice neither restarts the artificial wait nor changes
            // TotalProgress.
            if (CurrentStage == stage) { return; }
            StartWait();
            // NotStarted has no timing entry worth closing, since nothing was running.
            if (CurrentStage != LoadStageType.NotStarted)
            {
                //Record how long the current stage lasted
                LoadStages[(int)CurrentStage].StageEndTime = LoadTimer.ElapsedMilliseconds;
                //Log out how long the previous stage took
                if (CurrentStage != LoadStageType.Finished)
                {
                    Logger.Info($"[SceneLoad]\t... {CurrentStage} completed in {LoadStages[(int)CurrentStage].Elapsed()} ms.");
                }
            }
            //Track the start of this new stage
            CurrentStage = stage;
            // When the new stage is NotStarted, this also writes into slot 0 of the list.
            LoadStages[(int)CurrentStage].StageStartTime = LoadTimer.ElapsedMilliseconds;

            TotalProgress = progress;
        }

        private void PrepareSceneLoad()
        {
            Save = Systems.Saves.LoadSaveFile();
            //Verify the scene folder exists
            if (Systems.Saves.DoesSceneDirectoryExist(SceneToLoad))
            {
                SetProgress(LoadStageType.LoadScene, 0F);
                SceneProcessor = new SceneLoadProcessor(this);
            }
            else //we need to generate it
            {
                SetProgress(LoadStageType.StartWorldGeneration, 0F);
                SceneProcessor = new SceneGenerationProcessor(this);
            }

            //Is this the main scene?
            bool isMain = Systems.Scenes.Main == null;

            WorkingScene = Systems.Scenes.GetOrCreateScene(SceneToLoad);

            if (WorkingScene == null)
            {
                throw new System.InvalidOperationException($"Failed to get or create scene '{SceneToLoad}'");
            }
            // Main is switched before the database triggers below and before any processor step
            // runs.
            Systems.Scenes.SetMainScene(SceneToLoad); //Set this scene as current

            // Database creation and sync are triggered only for the first scene to become main.
            if (isMain)
            {
                Systems.Database.TriggerDatabaseCreation();
                Systems.Database.TriggerDatabaseSync();
            }
        }
       
        public float GetStageProgress()
        {
            switch (CurrentStage)
            {
                case LoadStageType.WaitForEntitiesLoaded:
                    return Entities.ActivateSegmentJob.Progress.TotalProgress();
                case LoadStageType.GenerateWorld:
                    // Example: scope index 3 of 12 scopes gives 0.25. WorldGenerator is only
                    // assigned during generation, and stays null when the scene has none.
                    if (WorldGenerator == null) return 0F;
                    return (float)WorldGenerator.Status.CurrentScopeIndex / (float)WorldGenerator.Status.GenerationScopes.Count;
                default:
                    return 0F;
            }
        }

        private void FixedUpdate()
        {
            if (CurrentStage == LoadStageType.NotStarted) { return; }

            if (SceneProcessor == null) { return; }

            // Run returns true only after the processor yields true; the stage then drops back to
            // NotStarted so a new StartLoad or UpdateScene is accepted.
            if (SceneProcessor.Run())
            {
                //Completed
                SetProgress(LoadStageType.NotStarted, 0F);
                SceneProcessor = null;
            }
        }

        private void StartWait()
        {
            // Uses real time, so the pause is not affected by time scale.
            ArtificialWaitEnd = UnityEngine.Time.realtimeSinceStartup + ArtificialWait;
        }

        private bool Wait()
        {
            if (UnityEngine.Time.realtimeSinceStartup >= ArtificialWaitEnd){ return true; }
            return false;
        }
    }
}
