// Stand-in for Animancer's AnimancerComponent: the component that plays animations on an Animator,
// reached through its layers. Nothing is animated; while it is enabled, each frame (in LateUpdate, after
// the scripts' Update, where Unity runs its animation step) it advances its layers' playing states by
// Time.deltaTime.
using UnityEngine;

namespace Animancer
{
    /// <summary>
    /// Holds the layers the game plays its states on and moves their time on.
    /// </summary>
    public class AnimancerComponent : MonoBehaviour
    {
        public AnimancerLayerList Layers { get; } = new AnimancerLayerList();

        private void LateUpdate()
        {
            Layers.Advance(Time.deltaTime);
        }
    }
}
