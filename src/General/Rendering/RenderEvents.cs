/*
 * Declares an empty class whose constructor does nothing, so it holds no state.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace IXNOREN.General.Rendering
{
public sealed class RenderEvents
{
  public RenderEvents()
  {

  }
}
}
