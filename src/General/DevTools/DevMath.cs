/*
 * Fills the inspector fields with the angle of Direction in radians, as a 0–1 value, and in
 * degrees, all taken from MathUtils.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;
  using IXNOREN.Utils;

  public sealed class DevMath : MonoBehaviour
  {
    public Vector2 Direction = Vector2.zero;
    public float Radians;
    public float Degrees;
    public float Progress01;
    
    private void UpdateAngle01()
    {
      Radians = MathUtils.GetAngle(in Direction);
      Progress01 = MathUtils.GetAngle01(in Direction);
      Degrees = MathUtils.Rad2Deg(Radians);
    }
  }
}
