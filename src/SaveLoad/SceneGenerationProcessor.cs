/*
 * Generates a scene that has no save folder yet, as a chain of steps, one per Run call from
 * SceneLoader's FixedUpdate. Each stage waits out the artificial delay that SetProgress restarts,
 * announces the next stage, then runs its handler: start the world generator, poll it, save, load
 * entities with a player, wait for near and far activation, build navigation, wait for worker
 * threads, and finish. Progress rises in eighths from 0.125 to 1.
 */
using System.Collections.Generic;

namespace IXNOREN.SaveLoad
{
    public sealed partial class SceneLoader
    {
        /// <summary>
        /// Run world generation
        /// </summary>
        private sealed class SceneGenerationProcessor : SceneProcessorBase
        {
            public SceneGenerationProcessor(SceneLoader parent) : base(parent) { }

            protected override IEnumerable<bool> RunInternal()
            {
                Logger.Info($"Generating scene '{Parent.SceneToLoad}' ...");
                // Each yield false is one step, so the next statement runs on a later FixedUpdate
                // at the earliest.
                yield return false; //Allow one frame
                
                // Wait turns true once real time passes ArtificialWait (0.5 s) after the last
                // stage change, so each stage change is followed by at least that delay.
                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.StartWorldGeneration, 0.125F);
                yield return false; //Allow one frame

                HandleStartWorldGeneration();
                yield return false; //Allow one frame

                Parent.SetProgress(LoadStageType.GenerateWorld, 0.25F);                
                yield return false; //Allow one frame

                // The do form yields at least once, and the loop also ends when no generator was
                // created, so a failed start does not stall loading.
                do
                {
                    yield return false;
                } while (Parent.WorldGenerator != null && Parent.WorldGenerator.Status.Status == IXNOREN.World.WorldGenerationStatus.Generating);

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.SaveData, 0.375F);
                yield return false; //Allow one frame
                HandleInitialSave();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.LoadEntities, 0.5F);
                yield return false; //Allow one frame
                HandleLoadEntities(true);
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.WaitForEntitiesLoaded, 0.625F);
                yield return false; //Allow one frame
                // Only the near and far flags gate this wait; the medium flag is not checked.
                do
                {
                    yield return false;
                } while (this.WaitingForEntitiesNear || this.WaitingForEntitiesFar);

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.GenerateNavigation, 0.75F);
                yield return false; //Allow one frame

                HandleNavigationGeneration();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.ThreadSync, 0.875F);
                yield return false; //Allow one frame
                //Wait for threads to finish
                while (!GameManager.Instance.Threads.IsEmpty())
                {
                    yield return false;
                }

                while (!Parent.Wait())
                {
                    yield return false;
                }

                Parent.SetProgress(LoadStageType.Finished, 1F);
                yield return false; //Allow one frame
                HandleFinished();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                // After this true, Run reports completion on its next call and SceneLoader returns
                // to NotStarted.
                yield return true;
            }

            private void HandleStartWorldGeneration()
            {
                // Looks the scene up again by id and stores it as the working scene.
                Parent.WorkingScene = Parent.Systems.Scenes.GetOrCreateScene(Parent.SceneToLoad);

                UnityEngine.GameObject prefab = Parent.WorkingScene.WorldGeneratorPrefab;
                // With no prefab, WorldGenerator stays unset and the GenerateWorld poll ends after
                // one step.
                if (prefab == null)
                {
                    Logger.Error($"Scene '{Parent.WorkingScene.Id}' has a null world generator prefab.");
                    return;
                }
                UnityEngine.GameObject go = UnityEngine.Object.Instantiate(prefab);
                Parent.WorldGenerator = go?.GetComponent<IXNOREN.World.WorldGenerator>();
                if (Parent.WorldGenerator == null)
                {
                    Logger.Error($"Scene '{Parent.WorkingScene.Id}' world generator prefab missing WorldGenerator component.");
                    // Leaves WorldGenerator null, so the later Status check does not wait on it.
                    UnityEngine.Object.Destroy(go);
                    return;
                }
                // Generation starts here; RunInternal polls its Status until it leaves Generating.
                Parent.WorldGenerator.Generate(Parent.WorkingScene);
            }

            /// <summary>
            /// Write a save file with just world contents no players or entities yet
            /// </summary>
            private void HandleInitialSave()
            {
                // Timings are cleared first, so the written "InitialSave" output covers only this
                // save.
                IXNOREN.Utils.TimingProfiler.Clear();
                GameManager.Instance.Saves.SaveGame(SaveAction.WorldGeneration);
                IXNOREN.Utils.TimingProfiler.WriteToDisk("InitialSave", true);
            }
        }
    }
}
