// Stand-in for UnityEngine.Rendering's ClampedFloatParameter: a float volume parameter kept within [min, max].
namespace UnityEngine.Rendering
{
    public class ClampedFloatParameter : VolumeParameter<float>
    {
        public readonly float min;
        public readonly float max;

        public ClampedFloatParameter(float value, float min, float max)
            : base(value)
        {
            this.min = min;
            this.max = max;
            this.value = value;
        }

        /// <summary>Clamped to [min, max] when set.</summary>
        public override float value
        {
            get => base.value;
            set => base.value = Mathf.Clamp(value, min, max);
        }
    }
}
