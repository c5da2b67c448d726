// Stand-in for TextMeshPro's TMP_Dropdown: the selected index; shows no list.
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A dropdown's selected index, kept as set.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        public int value { get; set; }

        /// <summary>
        /// Sets the index without raising the dropdown's change event (no listener is kept here).
        /// </summary>
        public void SetValueWithoutNotify(int input)
        {
            value = input;
        }
    }
}
