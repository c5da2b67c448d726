using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Component look-ups, removal and hierarchy queries on a GameObject. Removal goes through
    /// Object.Destroy, so removed components are gone at the end of the frame. The bounds helpers
    /// return null when the hierarchy has nothing to measure.
    /// </summary>
    public static class GameObjectExtensions
    {
        #region Components

        public static T GetOrAddComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component != null ? component : gameObject.AddComponent<T>();
        }

        /// <summary>
        /// The first T on the object or its children; when there is none, one is added to the object
        /// itself.
        /// </summary>
        public static T GetFromChildrenOrAddComponent<T>(this GameObject gameObject, bool includeInactive = true) where T : Component
        {
            T component = gameObject.GetComponentInChildren<T>(includeInactive);
            return component != null ? component : gameObject.AddComponent<T>();
        }

        public static bool HasComponent<T>(this GameObject gameObject) where T : Component
        {
            return gameObject.GetComponent<T>() != null;
        }

        /// <summary>
        /// Destroys the object's first T, if it has one.
        /// </summary>
        public static void RemoveComponent<T>(this GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();

            if (component != null)
            {
                UnityEngine.Object.Destroy(component);
            }
        }

        /// <summary>
        /// Destroys every T on the object and its children, inactive ones included.
        /// </summary>
        public static void RemoveComponentsInChildren<T>(this GameObject gameObject) where T : Component
        {
            foreach (T component in gameObject.GetComponentsInChildren<T>(true))
            {
                UnityEngine.Object.Destroy(component);
            }
        }

        /// <summary>
        /// Destroys every component but the Transform and those assignable to one of the kept
        /// types, on the object alone or, when deep, on its children as well.
        /// </summary>
        public static void RemoveAllComponentsExcept(this GameObject gameObject, bool deep, params Type[] keep)
        {
            Component[] components = deep ? gameObject.GetComponentsInChildren<Component>(true) : gameObject.GetComponents<Component>();

            foreach (Component component in components)
            {
                if (component == null || component is Transform || IsAssignableToAny(component.GetType(), keep))
                {
                    continue;
                }

                UnityEngine.Object.Destroy(component);
            }
        }

        /// <summary>
        /// Turns the physics of the object and its children off: rigidbodies become kinematic and
        /// stop detecting collisions, colliders are disabled.
        /// </summary>
        public static void DisablePhysics(this GameObject gameObject)
        {
            foreach (Rigidbody body in gameObject.GetComponentsInChildren<Rigidbody>(true))
            {
                body.isKinematic = true;
                body.detectCollisions = false;
            }

            foreach (Collider collider in gameObject.GetComponentsInChildren<Collider>(true))
            {
                collider.enabled = false;
            }
        }

        /// <summary>
        /// Every component of the object and its children (inactive ones when asked) that is
        /// assignable to one of the types, each once, in hierarchy order.
        /// </summary>
        public static List<Component> GetComponentsInChildren(this GameObject gameObject, bool includeInactive, params Type[] types)
        {
            List<Component> result = new List<Component>();

            foreach (Component component in gameObject.GetComponentsInChildren<Component>(includeInactive))
            {
                if (component != null && IsAssignableToAny(component.GetType(), types))
                {
                    result.Add(component);
                }
            }

            return result;
        }

        private static bool IsAssignableToAny(Type type, Type[] keep)
        {
            if (keep == null)
            {
                return false;
            }

            foreach (Type kept in keep)
            {
                if (kept != null && kept.IsAssignableFrom(type))
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Hierarchy

        /// <summary>
        /// The names from the root down to the object, joined by '/': "Player/Rig/Hand".
        /// </summary>
        public static string GetPath(this GameObject gameObject)
        {
            if (gameObject == null)
            {
                return string.Empty;
            }

            StringBuilder path = new StringBuilder(gameObject.name);

            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                path.Insert(0, '/').Insert(0, parent.name);
            }

            return path.ToString();
        }

        /// <summary>
        /// The nearest ancestor, not the object itself, whose name contains substring, ignoring
        /// case; null when there is none.
        /// </summary>
        public static GameObject FindParentByNameSubstring(this GameObject gameObject, string substring)
        {
            for (Transform parent = gameObject.transform.parent; parent != null; parent = parent.parent)
            {
                if (parent.name.IndexOf(substring, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return parent.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// The object itself or the first of its descendants (inactive ones included, depth
        /// first) whose tag is tag; null when there is none.
        /// </summary>
        public static GameObject GetTag(this GameObject gameObject, string tag)
        {
            foreach (Transform candidate in gameObject.GetComponentsInChildren<Transform>(true))
            {
                if (string.Equals(candidate.gameObject.tag, tag))
                {
                    return candidate.gameObject;
                }
            }

            return null;
        }

        /// <summary>
        /// How many parent steps lead from the object up to root: 0 for root itself, 1 for its
        /// children. Returns false, with depth -1, when root is not among the object's ancestors.
        /// </summary>
        public static bool GetDepth(this GameObject gameObject, GameObject root, out int depth)
        {
            depth = 0;

            for (Transform current = gameObject.transform; current != null; current = current.parent, depth++)
            {
                if (current.gameObject == root)
                {
                    return true;
                }
            }

            depth = -1;
            return false;
        }

        /// <summary>
        /// True for a prefab asset, which belongs to no loaded scene, and false for an object in a
        /// scene.
        /// </summary>
        public static bool IsPrefab(this GameObject gameObject)
        {
            return !gameObject.scene.IsValid();
        }

        #endregion

        #region Bounds

        /// <summary>
        /// The world bounds enclosing every non-trigger collider of the object and its children,
        /// inactive ones only when asked (PhysicsUtils.CalculateEnvelopingBox).
        /// </summary>
        public static Bounds? GetEntireColliderBounds(this GameObject gameObject, bool includeInactive = false)
        {
            return PhysicsUtils.CalculateEnvelopingBox(gameObject, out Bounds box, includeInactive) ? box : null;
        }

        /// <summary>
        /// GetEntireColliderBounds measured on the colliders' own shapes, ignoring their rotation
        /// and scale.
        /// </summary>
        public static Bounds? GetEntireColliderBoundsIdentity(this GameObject gameObject)
        {
            return PhysicsUtils.CalculateEnvelopingBox(gameObject, out Bounds box, useIdentityRotation: true) ? box : null;
        }

        /// <summary>
        /// The world bounds enclosing every renderer of the object and its active children.
        /// </summary>
        public static Bounds? GetEntireRenderBounds(this GameObject gameObject)
        {
            Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();

            if (renderers.Length == 0)
            {
                return null;
            }

            Vector3 min = renderers[0].bounds.min;
            Vector3 max = renderers[0].bounds.max;

            foreach (Renderer renderer in renderers)
            {
                min = MathUtils.Min(min, renderer.bounds.min);
                max = MathUtils.Max(max, renderer.bounds.max);
            }

            return new Bounds(MathUtils.MidPoint(min, max), max - min);
        }

        #endregion
    }
}
