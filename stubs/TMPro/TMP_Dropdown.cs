// Stand-in for TextMeshPro's TMP_Dropdown: the selected index; choosing a new one raises
// onValueChanged (SetValueWithoutNotify does not); shows no list.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A dropdown's selected index.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        private int CurrentValue;

        /// <summary>
        /// Raised with the new index when the selection changes.
        /// </summary>
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => CurrentValue;
            set
            {
                if (CurrentValue == value)
                {
                    return;
                }
                CurrentValue = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>
        /// Sets the index without raising onValueChanged.
        /// </summary>
        public void SetValueWithoutNotify(int input)
        {
            CurrentValue = input;
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }
    }
}
