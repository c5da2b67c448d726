// Stand-in for UnityEngine.Events' UnityEvent<T0>: holds the persistent listeners that the inspector
// wires and Unity serializes with the event (data files give them); Invoke calls each in turn. There
// are no listeners added from script here: the game adds none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    /// <summary>
    /// An event with one argument, as a UI control raises it.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0>
    {
        public List<PersistentCall> PersistentCalls = new List<PersistentCall>();

        /// <summary>
        /// Calls every persistent listener.
        /// </summary>
        public void Invoke(T0 arg0)
        {
            foreach (PersistentCall call in PersistentCalls)
            {
                call.Invoke();
            }
        }
    }
}
