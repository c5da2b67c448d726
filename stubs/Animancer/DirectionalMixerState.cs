// Stand-in for Animancer's DirectionalMixerState: a mixer over a Vector2 direction parameter.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// A two-dimensional directional mixer.
    /// </summary>
    public class DirectionalMixerState : MixerState<Vector2>
    {
    }
}
