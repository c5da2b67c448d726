namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Entities;
  using IXNOREN.Utils;
  using IXNOREN.World;

  /// <summary>
  /// Once the scene is ready, each unthrottled Update queries the surface near the player's
  /// position within Range. The found flag, material and underwater state are copied into read-only
  /// properties for the Inspector.
  /// </summary>
  public sealed class DevSurfaceInfo : IXNORENBehaviour
  {
    public float Range = 0.5f;

    public override bool ShouldThrottle => true;

    public bool SurfaceFound { get; private set; }
    public SurfaceMaterial SurfaceType { get; private set; }
    public bool IsSurfaceUnderwater { get; private set; }

    private void Update()
    {
      if (!SceneReady() || IsThrottled())
      {
        return;
      }

      // The player's id is passed along with the player's position.
      var surfaceQuery = SurfaceInfoQuery.Query(
        Systems.World,
        Systems.PlayerData.PlayerGo.transform.position,
        Range,
        Systems.PlayerData.PlayerId);

      SurfaceFound = surfaceQuery.SurfaceFound;
      SurfaceType = surfaceQuery.SurfaceType;
      IsSurfaceUnderwater = surfaceQuery.IsSurfaceUnderwater;
    }
  }
}
