/*
 * Refreshes an already loaded scene by waiting until every requested distance band has reported
 * activated entities, then finishing, with no artificial wait between stages.
 */
using System.Collections.Generic;

namespace IXNOREN.SaveLoad
{
    public sealed partial class SceneLoader
    {
        /// <summary>
        /// Update existing scene contents
        /// </summary>
        private sealed class SceneUpdateProcessor : SceneProcessorBase
        {
            public SceneUpdateProcessor(SceneLoader parent, bool waitForNear, bool waitForMedium, bool waitForFar) : base(parent) 
            {
                // False skips waiting for that distance.
                WaitingForEntitiesNear = waitForNear;
                WaitingForEntitiesMedium = waitForMedium;
                WaitingForEntitiesFar = waitForFar;
            }

            protected override IEnumerable<bool> RunInternal()
            {
                Parent.SetProgress(LoadStageType.WaitForEntitiesLoaded, 0.6F);
                yield return false; //Allow one frame
                // Unlike the load processors, this loop also waits for medium activation.
                do
                {
                    yield return false;
                } while (this.WaitingForEntitiesNear || this.WaitingForEntitiesMedium || this.WaitingForEntitiesFar);

                // This path does not call HandleFinished, so scene readiness, the timer and the
                // loaded event are left as they are.
                Parent.SetProgress(LoadStageType.Finished, 1F);
                yield return true;
            }
        }
    }
}
