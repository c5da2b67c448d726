// Stand-in for UnityEngine.UI's Slider: keeps its value as set; draws nothing.
namespace UnityEngine.UI
{
    public class Slider : Selectable
    {
        public virtual float value { get; set; }

        /// <summary>Sets the value without raising the slider's change event (no listener is kept here).</summary>
        public virtual void SetValueWithoutNotify(float input)
        {
            value = input;
        }
    }
}
