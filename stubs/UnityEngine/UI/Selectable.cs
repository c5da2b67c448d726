// Stand-in for UnityEngine.UI's Selectable: the base of the controls a player can select; draws nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
    }
}
