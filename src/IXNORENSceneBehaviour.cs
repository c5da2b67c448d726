/*
 * Base class for behaviours owned by a Scene. IsParentSceneActive stays false until Initialize
 * stores the scene, and also while that scene is not the main scene.
 */
using UnityEngine;
using IXNOREN.Utils;
using static IXNOREN.IXNORENBehaviour;

namespace IXNOREN
{
  public abstract class IXNORENSceneBehaviour : IXNORENBehaviour
  {
    public Scene ParentScene { get; private set; }
    protected bool IsParentSceneActive => ParentScene?.IsMainScene ?? false;

    public virtual void Initialize(Scene parentScene)
    {
      ParentScene = parentScene;
    }
  }
}
