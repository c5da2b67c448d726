// Stand-in for Animancer's AnimancerComponent: the component that plays animations on an Animator,
// reached through its layers. Plays nothing here.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Holds the layers the game plays its states on.
    /// </summary>
    public class AnimancerComponent : MonoBehaviour
    {
        public AnimancerLayerList Layers { get; } = new AnimancerLayerList();
    }
}
