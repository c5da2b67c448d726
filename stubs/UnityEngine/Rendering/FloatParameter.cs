// Stand-in for UnityEngine.Rendering's FloatParameter: a float volume parameter.
namespace UnityEngine.Rendering
{
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false)
            : base(value, overrideState)
        {
        }
    }
}
