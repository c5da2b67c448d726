/*
 * Loads a scene whose save folder exists. After each artificial wait it loads the saved scene
 * section, loads persisted entities without spawning a player, waits for near and far activation,
 * generates navigation, and finishes. Progress moves in fifths from 0.2 to 1. Unlike generation,
 * it skips the initial save and the worker-thread wait.
 */
using System.Collections.Generic;

namespace IXNOREN.SaveLoad
{
    public sealed partial class SceneLoader
    {
        /// <summary>
        /// Load existing scene contents from save file
        /// </summary>
        private sealed class SceneLoadProcessor : SceneProcessorBase
        {
            public SceneLoadProcessor(SceneLoader parent) : base(parent) { }

            protected override IEnumerable<bool> RunInternal()
            {
                Logger.Info($"Loading scene '{Parent.SceneToLoad}' from disk ...");
                yield return false;

                while (!Parent.Wait())
                {
                    yield return false;
                }

                //Load World
                Parent.SetProgress(LoadStageType.LoadScene, 0.2F);
                yield return false; //Allow one frame
                HandleLoadScene();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                //Load World Entities
                Parent.SetProgress(LoadStageType.LoadEntities, 0.4F);
                yield return false; //Allow one frame
                // False means SpawnPlayer is not called, so only entities read from the database
                // are loaded here.
                HandleLoadEntities(false);
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                //Wait for entities to be loaded
                Parent.SetProgress(LoadStageType.WaitForEntitiesLoaded, 0.6F);
                yield return false; //Allow one frame
                // Medium activation is not awaited; the loop ends once near and far segments have
                // reported.
                do
                {
                    yield return false;
                } while (this.WaitingForEntitiesNear || this.WaitingForEntitiesFar);

                while (!Parent.Wait())
                {
                    yield return false;
                }

                //Generate World Navigation
                Parent.SetProgress(LoadStageType.GenerateNavigation, 0.8F);
                yield return false; //Allow one frame

                HandleNavigationGeneration();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                //Wrap up
                Parent.SetProgress(LoadStageType.Finished, 1F);
                yield return false; //Allow one frame
                HandleFinished();
                yield return false; //Allow one frame

                while (!Parent.Wait())
                {
                    yield return false;
                }

                // This true lets Run report completion on its next call.
                yield return true;
            }

            /// <summary>
            /// Relies on PrepareSceneLoad having set WorkingScene and Save before this processor
            /// runs. It passes the saved section for this scene id, the current save slot and the
            /// id itself.
            /// </summary>
            private void HandleLoadScene()
            {
                Parent.WorkingScene.OnLoad(Parent.Save.GetSceneSection(Parent.SceneToLoad), Parent.Systems.Saves.CurrentSlot, Parent.SceneToLoad);
            }
        }
    }
}
