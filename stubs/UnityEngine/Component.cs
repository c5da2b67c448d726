// Stand-in for UnityEngine's Component: the GameObject it is attached to, its Transform, CompareTag,
// and the GetComponent family forwarded to its GameObject.
namespace UnityEngine
{
    /// <summary>
    /// Base class for everything attached to a GameObject.
    /// </summary>
    public class Component : Object
    {
        private GameObject Owner;

        /// <summary>
        /// Binds the component to its GameObject; called once, right after construction.
        /// </summary>
        internal void Attach(GameObject owner)
        {
            Owner = owner;
        }

        public GameObject gameObject => Owner;

        public Transform transform => Owner?.transform;

        public override string name
        {
            get => Owner != null ? Owner.name : base.name;
            set
            {
                if (Owner != null)
                {
                    Owner.name = value;
                }
                else
                {
                    base.name = value;
                }
            }
        }

        public bool CompareTag(string tag)
        {
            return Owner.CompareTag(tag);
        }

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public bool TryGetComponent<T>(out T component)
        {
            component = Owner.GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => Owner.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Owner.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => Owner.GetComponentInParent<T>(includeInactive);
    }
}
