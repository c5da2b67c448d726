/*
 * Converts one layer name, or a comma-separated list of names, into the value stored in
 * LayerIndex.
 */
using System;

namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Utils;

  public sealed class DevLayerNameToIndex : MonoBehaviour
  {
    public int LayerIndex = -1;

    private void ToLayerIndex(string name)
    {
      try
      {
        // A name with no comma maps straight through LayerMask.NameToLayer, which gives -1 for an
        // unknown name.
        if (!name.Contains(','))
        {
          LayerIndex = LayerMask.NameToLayer(name);
        }
        else
        {
          // The text is split on commas exactly and spaces are not trimmed, so "A, B" looks up "
          // B".
          string[] layerNames = name.Split(',');
          int[] layerIndices = new int[layerNames.Length];
          for (int i = 0; i < layerNames.Length; i++)
          {
            layerIndices[i] = LayerMask.NameToLayer(layerNames[i]);
          }

          LayerIndex = LayerMasks.Only(layerIndices);
        }
      }
      catch (Exception ex)
      {
        // Any exception is logged and LayerIndex falls back to -1, including the one a null name
        // causes.
        Debug.LogException(ex);
        LayerIndex = -1;
      }
    }
  }
}
