/*
 * Shows the loading overlay while the scene loader is in any stage other than NotStarted, and
 * mirrors the loader's state every frame. Each stage has its own caption, which also names the
 * current generation zone and module during world generation, and two progress bars are driven
 * through their shaders. The overlay and menu input mode are switched only when the loading flag
 * changes, so they are not re-applied every frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using IXNOREN.SaveLoad;
using IXNOREN.World;
using IXNOREN.General.Rendering;

namespace IXNOREN.UI
{
    public sealed class LoadScreen : IXNORENBehaviour
    {
        public GameObject ScreenHolder = null;
        public TMPro.TextMeshProUGUI LoadingText = null;
        public RawImage TotalProgress = null;
        public RawImage StageProgress = null;

        /// <summary>
        /// The loading flag from the previous frame, used to detect transitions; it starts false,
        /// so the first loading frame counts as a transition.
        /// </summary>
        private bool WasSceneLoading = false;

        private void Start()
        {
            // Each bar gets its own copy of its material, so setting _Progress does not change the
            // shared material asset or other images that use it.
            TotalProgress.material = Object.Instantiate(TotalProgress.material);
            StageProgress.material = Object.Instantiate(StageProgress.material);
        }

        private void Update() 
        {
            // Nothing is updated until the systems and their scene loader exist.
            if(Systems?.SceneLoader == null)
            {
                return;
            }

            // Any stage other than NotStarted, including Finished, counts as loading.
            bool isLoadingScene = Systems.SceneLoader.CurrentStage != LoadStageType.NotStarted;

            // Text and bars are refreshed every frame, loading or not; at NotStarted the caption
            // falls to the default case and is cleared.
            UpdateLoadingText();
            UpdateProgressBars();

            if(isLoadingScene != WasSceneLoading)
            {
                WasSceneLoading = isLoadingScene;
                ScreenHolder.SetActive(isLoadingScene);
                // Menu input mode is held while loading lasts and released on the frame the stage
                // returns to NotStarted.
                Systems.Input.SetMenuModeActive(isLoadingScene);
            }
        }

        private void UpdateLoadingText()
        {
            switch (Systems.SceneLoader.CurrentStage)
            {
                case LoadStageType.LoadContentsFromDisk:
                    LoadingText.text = $"Reading Save File ...";
                    break;
                case LoadStageType.LoadScene:
                    LoadingText.text = $"Loading Scene from File ...";
                    break;
                case LoadStageType.UpdateScene:
                    LoadingText.text = $"Loading ...";
                    break;
                case LoadStageType.LoadEntities:
                    LoadingText.text = $"Reading Database ...";
                    break;
                case LoadStageType.WaitForEntitiesLoaded:
                    LoadingText.text = $"Populating World ...";
                    break;
                case LoadStageType.GenerateNavigation:
                    LoadingText.text = $"Building Paths ...";
                    break;
                case LoadStageType.StartWorldGeneration:
                    LoadingText.text = $"Starting World Generation ...";
                    break;
                case LoadStageType.GenerateWorld:
                    LoadingText.text = $"Generating World ... {GetWorldGenerationPhase()}";
                    break;
                case LoadStageType.SaveData:
                    LoadingText.text = $"Saving ...";
                    break;
                case LoadStageType.ThreadSync:
                    LoadingText.text = $"Sync with Worker Threads ...";
                    break;
                case LoadStageType.Finished:
                    LoadingText.text = $"Done!";
                    break;
                default:
                    LoadingText.text = string.Empty;
                    break;

            }
        }

        private string GetWorldGenerationPhase()
        {
            if(Systems.SceneLoader?.WorldGenerator?.Context == null)
            {
                return string.Empty;
            }

            var generator = Systems.SceneLoader.WorldGenerator;

            // An index equal to the scope count means every scope is done, so there is no current
            // scope to name.
            if(generator.Status.GenerationScopes == null || 
                generator.Status.GenerationScopes.Count == 0 ||
                generator.Status.CurrentScopeIndex == generator.Status.GenerationScopes.Count)
            {
                return string.Empty;
            }

            // With CurrentScopeIndex 2, for example, the caption shows the third scope's zone id
            // in parentheses followed by its module name.
            var scope = generator.Status.GenerationScopes[generator.Status.CurrentScopeIndex];
            return $"({scope.Zone.Id}) {scope.Module.Name}";
        }

        private void UpdateProgressBars()
        {
            if(TotalProgress != null)
            {
                // The value goes straight into the material's _Progress property; how it is drawn
                // depends on the shader.
                TotalProgress.material.SetFloat("_Progress", Systems.SceneLoader.TotalProgress);
            }

            if(StageProgress != null)
            {
                StageProgress.material.SetFloat("_Progress", Systems.SceneLoader.GetStageProgress());
            }
        }
    }
}
