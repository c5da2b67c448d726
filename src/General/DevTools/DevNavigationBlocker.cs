/*
 * Registers this object as a navigation blocker once navigation is ready and unregisters it when
 * disabled. Because the flag is cleared on disable, the next Update after re-enabling registers it
 * again.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;

  public sealed class DevNavigationBlocker : IXNORENBehaviour
  {
    public Vector3 BoundsModifier = new(1.5f, 0.1f, 1.5f);
    public bool StaticBlocker;

    private bool RegisteredAsBlocker;

    private void Start()
    {
      // The layer is set before registration can happen, since Update only registers once
      // NavigationReady is true.
      gameObject.layer = 13;
    }

    private void Update()
    {
      if (!NavigationReady() || RegisteredAsBlocker)
      {
        return;
      }

      Systems.World.Navigation.RegisterBlocker(gameObject, StaticBlocker, BoundsModifier);
      RegisteredAsBlocker = true;
    }

    private void OnDisable()
    {
      if (!RegisteredAsBlocker || !Systems.World.Navigation.Ready)
      {
        return;
      }

      Systems.World.Navigation.UnregisterBlocker(gameObject);
      RegisteredAsBlocker = false;
    }
  }
}
