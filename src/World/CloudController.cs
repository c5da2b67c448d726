/*
 * Each frame, once the scene is ready, moves this object to the camera's position as passed
 * through xnz.
 */
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public sealed class CloudController : IXNORENSceneBehaviour
    {
        private void Update()
        {
            if (!SceneReady())
            {
                return;
            }

            transform.position = SceneCamera.transform.position.xnz();
        }
    }
}
