// Stand-in for UnityEngine's Object: the base of every engine object, with Unity's null rules (a
// destroyed object compares equal to null and is false as a bool), name, instance id, Instantiate,
// Destroy (at the end of the frame), DestroyImmediate, DontDestroyOnLoad and FindObjectOfType.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Base class of all objects the engine refers to.
    /// </summary>
    public class Object
    {
        private static int LastInstanceId;

        private int InstanceId;
        private string ObjectName = string.Empty;

        /// <summary>
        /// True once the object has been destroyed; it then compares equal to null.
        /// </summary>
        internal bool IsDestroyed;

        public Object()
        {
            AssignInstanceId();
        }

        /// <summary>
        /// Gives a fresh id; also used for clones made without running a constructor.
        /// </summary>
        internal void AssignInstanceId()
        {
            InstanceId = ++LastInstanceId;
            IsDestroyed = false;
        }

        public virtual string name
        {
            get => ObjectName;
            set => ObjectName = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return InstanceId;
        }

        public override int GetHashCode()
        {
            return InstanceId;
        }

        public override bool Equals(object other)
        {
            if (other is Object obj)
            {
                return this == obj;
            }
            // A destroyed object equals null, as Unity's does.
            return other == null && IsDestroyed;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        private static bool IsNull(Object obj)
        {
            return ReferenceEquals(obj, null) || obj.IsDestroyed;
        }

        public static bool operator ==(Object x, Object y)
        {
            bool xNull = IsNull(x);
            bool yNull = IsNull(y);
            if (xNull || yNull)
            {
                return xNull && yNull;
            }
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y)
        {
            return !(x == y);
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        #region Instantiate
        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)ObjectCloner.Clone(original, parent, null, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)ObjectCloner.Clone(original, null, position, rotation);
        }
        #endregion

        #region Destroy
        /// <summary>
        /// Destroys the object at the end of the current frame, or t seconds of game time later.
        /// Destroying a GameObject destroys its components and children; a component is removed
        /// from its GameObject.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets = false)
        {
            DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (IsNull(obj))
            {
                return;
            }
            switch (obj)
            {
                case GameObject gameObject:
                    gameObject.DestroyHierarchy();
                    break;
                case Transform transform:
                    Debug.LogError("Can't destroy Transform component of '" + transform.gameObject.name + "'. Destroy the GameObject instead.");
                    break;
                case Component component:
                    component.gameObject.DestroyComponent(component);
                    break;
                default:
                    obj.IsDestroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Keeps the root GameObject of obj alive when a new scene is loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject gameObject = target as GameObject ?? (target as Component)?.gameObject;
            if (IsNull(gameObject))
            {
                return;
            }
            gameObject.transform.root.gameObject.KeepOnLoad = true;
        }
        #endregion

        #region Find
        /// <summary>
        /// The first component of type T on an active GameObject of the scene, or null.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (GameObject gameObject in GameObject.SceneObjects.ToArray())
            {
                if (IsNull(gameObject) || gameObject.IsAsset || !gameObject.activeInHierarchy)
                {
                    continue;
                }
                T found = gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
        #endregion
    }
}
