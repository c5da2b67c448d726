// Stand-in for UnityEngine's GradientColorKey: a colour at a time (0..1) of a Gradient.
namespace UnityEngine
{
    /// <summary>
    /// The colour a Gradient has at time; its alpha is not used (alpha keys give it).
    /// </summary>
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }
}
