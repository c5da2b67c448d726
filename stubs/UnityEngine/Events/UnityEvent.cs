// Stand-in for UnityEngine.Events' UnityEvent: runtime listeners added with AddListener, called in
// order by Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// An event without arguments that code can listen to.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        [NonSerialized]
        private readonly List<UnityAction> Listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            Listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }

        public void Invoke()
        {
            foreach (UnityAction listener in Listeners.ToArray())
            {
                listener();
            }
        }
    }
}
