// Not part of Unity's API: the stand-in's bookkeeping of MonoBehaviour messages. Awake and OnEnable
// go out when a MonoBehaviour is on a GameObject active in the hierarchy (Awake once, OnEnable each
// time it becomes enabled and active), OnDisable when it stops being so, OnDestroy once when an
// awoken one is destroyed. The enabled ones are kept, in the order they were enabled, for the frame
// loop (EngineLoop) to send Start, FixedUpdate, Update and LateUpdate to.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Sends the MonoBehaviour messages that follow from activation, enabling and destruction.
    /// </summary>
    internal static class Lifecycle
    {
        /// <summary>
        /// MonoBehaviours that got OnEnable, in that order; entries that were disabled since are
        /// skipped and dropped by Compact.
        /// </summary>
        internal static readonly List<MonoBehaviour> Live = new List<MonoBehaviour>();

        /// <summary>
        /// Brings one component's messages in line with its state.
        /// </summary>
        internal static void Refresh(Component component)
        {
            if (!(component is MonoBehaviour behaviour) || behaviour.IsDestroyed || behaviour.gameObject == null)
            {
                return;
            }
            bool active = behaviour.gameObject.activeInHierarchy;
            if (active && !behaviour.AwakeSent)
            {
                behaviour.AwakeSent = true;
                behaviour.SendMessageNow(MonoBehaviour.Message.Awake);
                if (behaviour.IsDestroyed)
                {
                    return;
                }
                active = behaviour.gameObject.activeInHierarchy;
            }
            bool shouldBeEnabled = active && behaviour.enabled;
            if (shouldBeEnabled && !behaviour.EnabledSent)
            {
                behaviour.EnabledSent = true;
                if (!behaviour.InLiveList)
                {
                    behaviour.InLiveList = true;
                    Live.Add(behaviour);
                }
                behaviour.SendMessageNow(MonoBehaviour.Message.OnEnable);
            }
            else if (!shouldBeEnabled && behaviour.EnabledSent)
            {
                Disable(behaviour);
            }
        }

        /// <summary>
        /// Refreshes every component of the GameObject and of everything below it.
        /// </summary>
        internal static void RefreshHierarchy(GameObject root)
        {
            foreach (GameObject gameObject in new List<GameObject>(GameObject.DepthFirst(root)))
            {
                foreach (Component component in gameObject.ComponentList.ToArray())
                {
                    Refresh(component);
                }
            }
        }

        /// <summary>
        /// Sends OnDisable if OnEnable was the last sent.
        /// </summary>
        internal static void Disable(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.EnabledSent)
            {
                behaviour.EnabledSent = false;
                behaviour.SendMessageNow(MonoBehaviour.Message.OnDisable);
            }
        }

        /// <summary>
        /// Sends OnDestroy once to a MonoBehaviour that was awoken.
        /// </summary>
        internal static void SendDestroy(Component component)
        {
            if (component is MonoBehaviour behaviour && behaviour.AwakeSent && !behaviour.DestroySent)
            {
                behaviour.DestroySent = true;
                behaviour.SendMessageNow(MonoBehaviour.Message.OnDestroy);
            }
        }

        /// <summary>
        /// Sends Start to the enabled MonoBehaviours that have not had it yet.
        /// </summary>
        internal static void RunStarts()
        {
            for (int i = 0; i < Live.Count; ++i)
            {
                MonoBehaviour behaviour = Live[i];
                if (behaviour.EnabledSent && !behaviour.StartSent && !behaviour.IsDestroyed)
                {
                    behaviour.StartSent = true;
                    behaviour.SendMessageNow(MonoBehaviour.Message.Start);
                }
            }
        }

        /// <summary>
        /// Sends an update message to every enabled, started MonoBehaviour. Ones enabled during the
        /// pass wait for their Start.
        /// </summary>
        internal static void Broadcast(MonoBehaviour.Message message)
        {
            int count = Live.Count;
            for (int i = 0; i < count; ++i)
            {
                MonoBehaviour behaviour = Live[i];
                if (behaviour.EnabledSent && behaviour.StartSent && !behaviour.IsDestroyed)
                {
                    behaviour.SendMessageNow(message);
                }
            }
        }

        /// <summary>
        /// Drops the entries that are no longer enabled.
        /// </summary>
        internal static void Compact()
        {
            Live.RemoveAll(behaviour =>
            {
                if (behaviour.EnabledSent && !behaviour.IsDestroyed)
                {
                    return false;
                }
                behaviour.InLiveList = false;
                return true;
            });
        }
    }
}
