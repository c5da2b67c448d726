// Not part of Unity's API: the stand-in's physics step, which EngineLoop runs right after each fixed step's
// FixedUpdate, as Unity simulates right after it. Nothing collides. It moves the non-kinematic Rigidbodies of
// the scene (Rigidbody.Integrate), then sends the trigger messages: a pair of live colliders, one of them a
// trigger and at least one under a Rigidbody (not the same one), whose world bounds start overlapping gets
// OnTriggerEnter, and OnTriggerExit when they stop; a pair ends without a message when one of its colliders
// is destroyed, disabled or deactivated, as in Unity (a deactivated one at once: active again before the next
// step, it enters afresh).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Each message goes to every MonoBehaviour (disabled ones too, as Unity sends them) of the trigger
    /// collider's GameObject, or for a collider that is not a trigger, of its Rigidbody's GameObject (its own
    /// when it has none); each side gets the other collider.
    /// </summary>
    internal static class PhysicsStep
    {
        private static List<(Collider, Collider)> Overlapping = new List<(Collider, Collider)>();

        internal static void Run(float deltaTime)
        {
            foreach (GameObject gameObject in GameObject.SceneObjects)
            {
                foreach (Component component in gameObject.ComponentList)
                {
                    if (component is Rigidbody body && gameObject.activeInHierarchy)
                    {
                        body.Integrate(deltaTime);
                    }
                }
            }

            List<Collider> colliders = Physics.LiveColliders(~0, QueryTriggerInteraction.Collide);
            List<Bounds> bounds = colliders.ConvertAll(collider => collider.bounds);
            List<Rigidbody> bodies = colliders.ConvertAll(collider => collider.AttachedRigidbody);
            var overlapping = new List<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; ++i)
            {
                for (int j = i + 1; j < colliders.Count; ++j)
                {
                    if ((colliders[i].isTrigger || colliders[j].isTrigger) && (bodies[i] != null || bodies[j] != null) && bodies[i] != bodies[j] && bounds[i].Intersects(bounds[j]))
                    {
                        overlapping.Add((colliders[i], colliders[j]));
                    }
                }
            }
            var live = new HashSet<Collider>(colliders);
            var now = new HashSet<(Collider, Collider)>(overlapping);
            var before = new HashSet<(Collider, Collider)>(Overlapping);
            List<(Collider, Collider)> ended = Overlapping.FindAll(pair => !now.Contains(pair) && live.Contains(pair.Item1) && live.Contains(pair.Item2));
            Overlapping = overlapping;
            foreach ((Collider first, Collider second) in ended)
            {
                Send("OnTriggerExit", first, second);
            }
            foreach ((Collider first, Collider second) in overlapping)
            {
                if (!before.Contains((first, second)))
                {
                    Send("OnTriggerEnter", first, second);
                }
            }
        }

        /// <summary>
        /// Ends, without a message, the pairs whose collider is no longer in an active hierarchy: Unity takes a
        /// deactivated collider out of the physics scene when it is deactivated, not at the next step.
        /// </summary>
        internal static void DropDeactivated()
        {
            Overlapping.RemoveAll(pair => pair.Item1 == null || pair.Item2 == null || !pair.Item1.gameObject.activeInHierarchy || !pair.Item2.gameObject.activeInHierarchy);
        }

        private static void Send(string message, Collider first, Collider second)
        {
            SendTo(message, first, second);
            SendTo(message, second, first);
        }

        private static void SendTo(string message, Collider receiver, Collider other)
        {
            Rigidbody body = receiver.isTrigger ? null : receiver.AttachedRigidbody;
            GameObject target = body != null ? body.gameObject : receiver.gameObject;
            if (target == null)
            {
                return;
            }
            foreach (Component component in target.ComponentList.ToArray())
            {
                if (component is MonoBehaviour behaviour && !behaviour.IsDestroyed)
                {
                    behaviour.SendMessageNow(message, other);
                }
            }
        }
    }
}
