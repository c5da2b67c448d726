/*
 * Mirrors the scene clock in the Inspector and lets Rate be edited live.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;

  public sealed class DevVisualizeClock : IXNORENBehaviour
  {
    public float Rate = 1f;
    public int Day = 0;
    public int Hour = 0;
    public int Minute = 0;
    public float TotalElapsed = 0;
    public float Progress = 0;

    private Clock Clock;

    private void Update()
    {
      if (Clock == null)
      {
        Clock = Scene?.Clock;
        if (Clock == null)
        {
          return;
        }

        // On the first frame the clock is found, Rate is copied from it so the clock's own rate is
        // not overwritten. From then on, the Inspector value is pushed into the clock each frame.
        Rate = Clock.Rate;
      }

      Clock.Rate = Rate;
      Day = Clock.Day;
      Hour = Clock.Hour;
      Minute = Clock.Minute;
      TotalElapsed = Clock.TotalElapsed;
      Progress = Clock.Progress;
    }
  }
}
