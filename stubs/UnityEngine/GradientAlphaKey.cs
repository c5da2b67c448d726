// Stand-in for UnityEngine's GradientAlphaKey: an alpha at a time (0..1) of a Gradient.
namespace UnityEngine
{
    /// <summary>
    /// The alpha a Gradient has at time.
    /// </summary>
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }
}
