// Stand-in for UnityEngine.UI's Slider: keeps its value; setting a new value raises onValueChanged
// (SetValueWithoutNotify does not), as a person moving the handle does; draws nothing.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        private float CurrentValue;

        /// <summary>Raised with the new value when the value changes.</summary>
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public virtual float value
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

        /// <summary>Sets the value without raising onValueChanged.</summary>
        public virtual void SetValueWithoutNotify(float input)
        {
            CurrentValue = input;
        }

        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}
