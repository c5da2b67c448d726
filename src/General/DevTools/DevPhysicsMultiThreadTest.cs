/*
 * Raycasts from RayStart toward RayEnd on a newly started thread and logs whether the ray hit
 * anything.
 */
namespace IXNOREN.General.DevTools
{
  using System.Threading;
  using UnityEngine;

  public sealed class DevPhysicsMultiThreadTest : MonoBehaviour
  {
    public GameObject RayStart;
    public GameObject RayEnd;

    private void Run()
    {
      if (RayStart == null || RayEnd == null)
      {
        return;
      }

      // The positions are read from the transforms before the thread is created, so the closure
      // only captures plain vectors.
      Vector3 start = RayStart.transform.position;
      Vector3 end = RayEnd.transform.position;

      Vector3 direction = (end - start).normalized;
      // The full segment length is used, so the ray reaches exactly to RayEnd.
      float distance = (end - start).magnitude;

      Thread workerThread = new(
        () =>
        {
          if (Physics.Raycast(start, direction, distance))
          {
            Logger.Info("Worker thread raycast hit.");
          }
          else
          {
            Logger.Debug("Worker thread raycast missed.");
          }
        });

      workerThread.Start();
    }
  }
}
