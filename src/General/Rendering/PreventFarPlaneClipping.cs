using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.General.Rendering;

public sealed class PreventFarPlaneClipping : IXNORENBehaviour
{
  /// <summary>
  /// Near plane clipping can cause stars to flicker as they move across the near plane. Show them
  /// anyway.
  /// </summary>
  public bool PreventNearPlaneClipping;

  private MeshRenderer Renderer;
  private bool AreBoundsModified;

  /// <summary>
  /// The renderer is found once here; the bounds override is cleared after every camera.
  /// </summary>
  private void Start()
  {
    RenderPipelineManager.beginCameraRendering += BeginCameraRendering;
    RenderPipelineManager.endCameraRendering += OnCameraRendered;
    Renderer = GetComponent<MeshRenderer>();
  }

  private void OnDestroy()
  {
    RenderPipelineManager.beginCameraRendering -= BeginCameraRendering;
    RenderPipelineManager.endCameraRendering -= OnCameraRendered;
  }

  private void BeginCameraRendering(ScriptableRenderContext context, Camera camera)
  {
    if (!SceneReady()) return;

    Bounds bounds = Renderer.bounds;
    bool isWithinFarPlane = CameraUtils.IsBoundsWithinFrustumPlane(bounds, CameraUtils.FrustumPlaneIndex.Far);
    bool isWithinNearPlane = CameraUtils.IsBoundsWithinFrustumPlane(bounds, CameraUtils.FrustumPlaneIndex.Near);
    // Fully inside both planes: normal culling already keeps it.
    if (isWithinFarPlane && isWithinNearPlane)
    {
      return;
    }
    // Only the near plane is crossed and that is allowed to clip.
    if (!isWithinNearPlane && !PreventNearPlaneClipping)
    {
      return;
    }

    // Moves only the culling bounds to a small box midway down the view, e.g. near 0.3 and far
    // 1000 gives 499.85 ahead; the mesh itself is not moved.
    bounds.center = camera.transform.position + camera.transform.forward * (camera.farClipPlane - camera.nearClipPlane) * 0.5f;
    bounds.extents = new Vector3(0.1f, 0.1f, 0.1f);
    Renderer.bounds = bounds;
    AreBoundsModified = true;
  }

  /// <summary>
  /// Restores the bounds so the next camera tests them afresh.
  /// </summary>
  private void OnCameraRendered(ScriptableRenderContext context, Camera camera)
  {
    if (!AreBoundsModified) return;
    AreBoundsModified = false;
    Renderer.ResetBounds();
  }
}
