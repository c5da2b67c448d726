/*
 * Sets the vignette intensity of a URP volume profile each frame from the sun's visible progress,
 * blending from MinIntensity toward MaxIntensity. Awake finds the profile and its vignette and
 * removes the component if either is missing; OnDestroy puts MaxIntensity back.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using IXNOREN.World;

namespace IXNOREN.General.Rendering;

public sealed class VignetteFadeOut : IXNORENBehaviour
{
  public VolumeProfile Volume;
  public float MaxIntensity = 0.4f;

  public float MinIntensity;
  public float FadeStart = 0.1f;
  public float FadeEnd;

  private Vignette Vignette;

  private void Awake()
  {
    Volume = Volume ?? gameObject.GetComponent<Volume>()?.profile;
    if (Volume == null)
    {
      Logger.Error("VignetteFadeOut failed to find post-processing volume profile.");
      Destroy(this);
      return;
    }

    if (!Volume.TryGet(out Vignette))
    {
      Logger.Error("VignetteFadeOut failed to find a vignette post-processing effect.");
      Destroy(this);
    }
  }

  private void OnDestroy()
  {
    if (Vignette != null) Vignette.intensity.Override(MaxIntensity);
  }

  private void Update()
  {
    if (!SceneReady()) return;

    HeavenlyBody sun = Scene?.Environment?.Sky?.Sun;
    if (sun == null) return;

    // Full intensity is reached once progress hits 0.1: with the default intensities, progress
    // 0.05 gives t 0.5 and an intensity of 0.2.
    float t = Mathf.Clamp01(sun.VisibleProgress01 / 0.1f);
    float intensity = Mathf.Lerp(MinIntensity, MaxIntensity, t);
    Vignette.intensity.Override(intensity);
  }
}
