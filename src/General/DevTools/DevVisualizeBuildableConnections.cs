namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Build;
  using IXNOREN.Utils;

  /// <summary>
  /// Draws gizmo lines and small spheres from this buildable to each object it reports as
  /// connected.
  /// </summary>
  public sealed class DevVisualizeBuildableConnections : IXNORENBehaviour
  {
    public Color ConnectionColor = Colors.Purple;
    
    private BuildableReference Buildable;
    
    private void OnDrawGizmos()
    {
      // The reference is cached, but Unity's bool conversion treats a destroyed component as
      // false, so it is fetched again in that case.
      Buildable = Buildable ? Buildable : gameObject.GetComponent<BuildableReference>();
      if (Buildable == null)
      {
        return;
      }

      var connections = Buildable.GetConnections();
      Gizmos.color = ConnectionColor;
      foreach (var connection in connections)
      {
        // Connections whose object has been destroyed compare equal to null and are skipped.
        if (connection.gameObject == null)
        {
          continue;
        }

        Gizmos.DrawLine(transform.position, connection.transform.position);
        Gizmos.DrawSphere(transform.position, 0.1f);
        Gizmos.DrawSphere(connection.transform.position, 0.1f);
      }
    }
  }
}
