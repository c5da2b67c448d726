/*
 * Holds a subject and a free-text note shown in the Inspector.
 */
namespace IXNOREN.General.DevTools
{
  using UnityEngine;

  public sealed class DevNotes : MonoBehaviour
  {
    public string Subject;

    [TextArea(20, 20)]
    public string Note;
  }
}
