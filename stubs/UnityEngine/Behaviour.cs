// Stand-in for UnityEngine's Behaviour: a component that can be enabled or disabled; a disabled
// MonoBehaviour gets no updates, and switching enabled sends OnEnable/OnDisable.
namespace UnityEngine
{
    /// <summary>
    /// A component that can be enabled or disabled.
    /// </summary>
    public class Behaviour : Component
    {
        private bool Enabled = true;

        public bool enabled
        {
            get => Enabled;
            set
            {
                if (Enabled == value)
                {
                    return;
                }
                Enabled = value;
                if (gameObject != null && !IsDestroyed)
                {
                    Lifecycle.Refresh(this);
                }
            }
        }

        internal bool EnabledSilently
        {
            set => Enabled = value;
        }

        /// <summary>
        /// Enabled and on a GameObject active in the hierarchy.
        /// </summary>
        public bool isActiveAndEnabled => Enabled && !IsDestroyed && gameObject != null && gameObject.activeInHierarchy;
    }
}
