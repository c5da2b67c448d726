using System;

namespace IXNOREN.General.DevTools
{
  using System.Collections.Generic;
  using UnityEngine;
  using IXNOREN.World.Navigation.WorldGraph;

  public sealed class DevNavigationAddNode : IXNORENBehaviour
  {
    private readonly List<Guid> AddedNodes = new();

    /// <summary>
    /// Adds a navigation graph node at this object's position and keeps its id so the node can be
    /// removed on destroy. The defaults let terrain connections form between 1.5 and 3.5 units
    /// away, with up to 4 terrain, 4 dynamic and 8 connections in total.
    /// </summary>
    private void AddNode(
      float maxTerrainDistance = 3.5f, 
      float minTerrainDistance = 1.5f,
      float maxDynamicDistance = 3.5f,
      float minDynamicDistance = 0f,
      int maxTerrainConnections = 4,
      int maxDynamicConnections = 4,
      int maxConnections = 8)
    {
      AddedNodes
        .Add(
          Systems.World.Navigation.AddNode(
            transform.position,
            new WorldGraphNodeRequest
            {
              MaxDistanceToTerrainNode = maxTerrainDistance,
              MinDistanceToTerrainNode = minTerrainDistance,
              MaxDistanceToDynamicNode = maxDynamicDistance,
              MinDistanceToDynamicNode = minDynamicDistance,
              MaxTerrainConnections = maxTerrainConnections,
              MaxDynamicConnections = maxDynamicConnections,
              MaxConnections = maxConnections
            }));
    }

    private void OnDestroy()
    {
      // If navigation is not ready at destroy time, the recorded nodes are left in place.
      if (!NavigationReady())
      {
        return;
      }

      foreach (Guid id in AddedNodes)
      {
        Systems.World.Navigation.RemoveNode(id);
      }
    }
  }
}
