// Stand-in for Animancer's LinearMixerState: a mixer along one float parameter.
namespace Animancer
{
    /// <summary>
    /// A one-dimensional mixer.
    /// </summary>
    public class LinearMixerState : MixerState<float>
    {
    }
}
