// Stand-in for UnityEngine.Rendering's VolumeParameter<T>: a value and whether it overrides the value below it.
namespace UnityEngine.Rendering
{
    public class VolumeParameter<T>
    {
        public VolumeParameter(T value)
        {
            Value = value;
        }

        private T Value;

        public virtual T value
        {
            get => Value;
            set => Value = value;
        }

        public bool overrideState { get; set; }

        /// <summary>Sets the value and marks it as overriding.</summary>
        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }
    }
}
