namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Utils;

  /// <summary>
  /// Logs the name of every Transform under this object, indented by its depth in the hierarchy.
  /// </summary>
  public sealed class DevPrintChildOrder : MonoBehaviour
  {
    private void PrintChildren()
    {
      // The array includes this object's own Transform, so the logged count includes it. Inactive
      // children are not returned by default.
      Transform[] starChildren = gameObject.GetComponentsInChildren<Transform>();
      if (starChildren == null || starChildren.Length == 0)
      {
        Logger.Info("No children.");
        return;
      }

      Logger.Info($"Found {starChildren.Length} children:");
      foreach (Transform startChild in starChildren)
      {
        string indent = string.Empty;
        startChild.gameObject.GetDepth(gameObject, out int depth);
        // The loop adds one tab for each depth level above 1; a depth of 3 gives two tabs.
        for (int i = 1; i < depth; i++)
        {
          indent += "\t";
        }

        indent += startChild.gameObject.name;
        Logger.Info(indent);
      }
    }
  }
}
