/*
 * Casts a ray straight down from MaxCheck above this object to find out whether the first surface
 * hit lies above it, and records that depth.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;

  public sealed class DevIsUnderground : MonoBehaviour
  {
    public float MaxCheck = 10000f;

    public bool IsUnderground;
    public float DepthUnderground;

    private void CheckIfUnderground()
    {
      IsUnderground = false;
      DepthUnderground = 0f;

      // The ray starts MaxCheck above and travels at most MaxCheck, so it ends at this object's
      // height. At y = 5 with MaxCheck 10000, it runs from 10005 down to 5.
      Ray ray = new(transform.position + new Vector3(0f, MaxCheck, 0f), Vector3.down);
      if (Physics.Raycast(ray, out RaycastHit hit, MaxCheck, 3) && transform.position.y < hit.point.y)
      {
        IsUnderground = true;
        DepthUnderground = Vector3.Distance(transform.position, hit.point);
      }
    }
  }
}
