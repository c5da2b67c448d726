// Stand-in for TextMeshPro's TMP_Dropdown: its options, the selected index, and onValueChanged;
// shows no list.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// A dropdown's options and selected index. Setting value to a new index raises
    /// onValueChanged with it; SetValueWithoutNotify does not.
    /// </summary>
    public class TMP_Dropdown : Selectable
    {
        private int Value;

        /// <summary>
        /// One entry of the list.
        /// </summary>
        [Serializable]
        public class OptionData
        {
            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }

            public string text { get; set; }
        }

        /// <summary>
        /// Raised with the newly selected index.
        /// </summary>
        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        public List<OptionData> options { get; set; } = new List<OptionData>();

        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        public int value
        {
            get => Value;
            set
            {
                if (Value == value)
                {
                    return;
                }

                Value = value;
                onValueChanged.Invoke(Value);
            }
        }

        public void SetValueWithoutNotify(int input)
        {
            Value = input;
        }
    }
}
