// Stand-in for UnityEngine's Component: the GameObject it is attached to, its Transform, tag, and
// the GetComponent family forwarded to its GameObject.
using System;
using System.Collections.Generic;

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

        public string tag
        {
            get => Owner.tag;
            set => Owner.tag = value;
        }

        public bool CompareTag(string tag)
        {
            return Owner.CompareTag(tag);
        }

        public T GetComponent<T>() => Owner.GetComponent<T>();

        public Component GetComponent(Type type) => Owner.GetComponent(type);

        public bool TryGetComponent<T>(out T component) => Owner.TryGetComponent(out component);

        public T[] GetComponents<T>() => Owner.GetComponents<T>();

        public void GetComponents<T>(List<T> results) => Owner.GetComponents(results);

        public Component[] GetComponents(Type type) => Owner.GetComponents(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => Owner.GetComponentInChildren<T>(includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => Owner.GetComponentInChildren(type, includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => Owner.GetComponentsInChildren<T>(includeInactive);

        public void GetComponentsInChildren<T>(List<T> results) => Owner.GetComponentsInChildren(results);

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) => Owner.GetComponentsInChildren(includeInactive, results);

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Owner.GetComponentsInChildren(type, includeInactive);

        public T GetComponentInParent<T>(bool includeInactive = false) => Owner.GetComponentInParent<T>(includeInactive);

        public Component GetComponentInParent(Type type, bool includeInactive = false) => Owner.GetComponentInParent(type, includeInactive);

        public T[] GetComponentsInParent<T>(bool includeInactive = false) => Owner.GetComponentsInParent<T>(includeInactive);
    }
}
