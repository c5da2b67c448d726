// Stand-in for Animancer's AnimancerLayerList: the layers of an AnimancerComponent by index.
using System.Collections.Generic;

namespace Animancer
{
    /// <summary>
    /// Layers by index; asking for an index that does not exist yet creates the layers up to it.
    /// </summary>
    public sealed class AnimancerLayerList
    {
        private readonly List<AnimancerLayer> Layers = new List<AnimancerLayer>();

        public AnimancerLayer this[int index]
        {
            get
            {
                while (Layers.Count <= index)
                {
                    Layers.Add(new AnimancerLayer());
                }
                return Layers[index];
            }
        }

        /// <summary>
        /// Moves every layer's playing states on by deltaTime seconds.
        /// </summary>
        internal void Advance(float deltaTime)
        {
            foreach (var layer in Layers)
            {
                layer.Advance(deltaTime);
            }
        }
    }
}
