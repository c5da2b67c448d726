/*
 * Blends gradients for inspection in the Inspector. Mix combines GradientA and GradientB into
 * Mixed at 0.5, and MixMultiple folds the Gradients list into MultiMix.
 */
namespace IXNOREN.General.DevTools
{
  using System.Collections.Generic;
  using UnityEngine;
  using IXNOREN.Utils;

  public sealed class DevGradientMix : MonoBehaviour
  {
    private void Mix()
    {
      Mixed = GradientA.Mix(GradientB, 0.5f);
    }

    private void MixMultiple()
    {
      if (Gradients.IsNullOrEmpty())
      {
        return;
      }

      // The fold runs left to right, so three entries give Mix(Mix(G0, G1, 0.5), G2, 0.5). An
      // empty or null list leaves MultiMix unchanged.
      MultiMix = Gradients[0];
      for (int i = 1; i < Gradients.Count; i++)
      {
        MultiMix = MultiMix.Mix(Gradients[i], 0.5f);
      }
    }

    public Gradient GradientA = new();
    public Gradient GradientB = new();
    public Gradient Mixed = new();
    public List<Gradient> Gradients = new();
    public Gradient MultiMix = new();
  }
}
