// Stand-in for UnityEngine.Events' UnityEvent<T0>: runtime listeners added with AddListener, called
// in order by Invoke with the argument.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// An event with one argument that code can listen to.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        [NonSerialized]
        private readonly List<UnityAction<T0>> Listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> listener in Listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
