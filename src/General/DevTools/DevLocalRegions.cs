/*
 * Once the scene is ready, each unthrottled Update lists the world's current local regions as
 * text, one line per region with its influence as a percentage.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;

  public sealed class DevLocalRegions : IXNORENBehaviour
  {
    public override bool ShouldThrottle => true;

    [TextArea(10, 10)]
    public string LocalRegions = "N/A";

    private void Update()
    {
      if (!SceneReady() || IsThrottled())
      {
        return;
      }

      var localRegions = Scene.World.LocalRegions.GetLocalRegions();

      // The text is rebuilt from empty each pass, so regions that are gone drop out.
      LocalRegions = string.Empty;
      foreach (var localRegion in localRegions)
      {
        // An influence of 0.4567 prints as "45.67%" followed by the region name.
        LocalRegions += $"{localRegion.LocalInfluence * 100f:f2}% {localRegion.Region.Name}\n";
      }
    }
  }
}
