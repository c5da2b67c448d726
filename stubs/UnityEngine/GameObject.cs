// Stand-in for UnityEngine's GameObject: name, tag, layer, active state (own and in hierarchy),
// components (AddComponent honouring [RequireComponent], GetComponent(s), ...InChildren,
// ...InParent) and the Transform every GameObject has. Adding a component to an active GameObject
// or activating one sends Awake and OnEnable to its MonoBehaviours, as Unity does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base class for all entities in a scene.
    /// </summary>
    public sealed class GameObject : Object
    {
        /// <summary>
        /// Every GameObject not yet destroyed, in creation order.
        /// </summary>
        internal static readonly List<GameObject> SceneObjects = new List<GameObject>();

        internal readonly List<Component> ComponentList = new List<Component>();
        private Transform TransformComponent;
        private bool ActiveSelf = true;
        private string Tag = "Untagged";

        /// <summary>
        /// Set by DontDestroyOnLoad on a root: the object survives scene loads.
        /// </summary>
        internal bool KeepOnLoad;

        /// <summary>
        /// Set on a prefab root made by EngineLoop.CreatePrefab: its hierarchy is an asset, gets no
        /// messages and is not part of the scene.
        /// </summary>
        internal bool IsPrefabRoot;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(typeof(Transform), name)
        {
        }

        public GameObject(string name, params Type[] components) : this(typeof(Transform), name)
        {
            foreach (Type type in components)
            {
                AddComponent(type);
            }
        }

        internal GameObject(Type transformType, string name)
        {
            this.name = name;
            SceneObjects.Add(this);
            TransformComponent = (Transform)ObjectCloner.CreateInstance(transformType);
            TransformComponent.Attach(this);
            ComponentList.Add(TransformComponent);
        }

        public Transform transform => TransformComponent;

        public GameObject gameObject => this;

        public string tag
        {
            get => Tag;
            set => Tag = value;
        }

        public bool CompareTag(string tag)
        {
            return Tag == tag;
        }

        public int layer { get; set; }

        /// <summary>
        /// The active scene; for a prefab (not part of any scene) an invalid one.
        /// </summary>
        public SceneManagement.Scene scene => IsAsset ? default : SceneManagement.SceneManager.GetActiveScene();

        public bool isStatic { get; set; }

        public bool activeSelf => ActiveSelf;

        /// <summary>
        /// Active itself and all its parents active, and part of the scene (not a prefab).
        /// </summary>
        public bool activeInHierarchy
        {
            get
            {
                if (!ActiveSelf || IsDestroyed)
                {
                    return false;
                }
                Transform parent = TransformComponent.parent;
                if (parent == null)
                {
                    return !IsPrefabRoot;
                }
                return parent.gameObject.activeInHierarchy;
            }
        }

        /// <summary>
        /// True when the root of the hierarchy is a prefab made by EngineLoop.CreatePrefab.
        /// </summary>
        internal bool IsAsset => TransformComponent.root.gameObject.IsPrefabRoot;

        internal void SetActiveSilently(bool value)
        {
            ActiveSelf = value;
        }

        public void SetActive(bool value)
        {
            if (ActiveSelf == value || IsDestroyed)
            {
                return;
            }
            ActiveSelf = value;
            Lifecycle.RefreshHierarchy(this);
            if (!value)
            {
                PhysicsStep.DropDeactivated();
            }
        }

        #region AddComponent
        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            Component component = AddComponentSilently(componentType);
            if (component != null)
            {
                Lifecycle.Refresh(component);
            }
            return component;
        }

        /// <summary>
        /// Adds the component and the ones [RequireComponent] asks for, without sending messages.
        /// </summary>
        internal Component AddComponentSilently(Type componentType)
        {
            if (componentType == null || !typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
            {
                Debug.LogError("AddComponent: '" + componentType + "' is not a component type that can be added.");
                return null;
            }
            foreach (RequireComponent require in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type required in require.RequiredTypes)
                {
                    if (required != componentType && !required.IsAbstract && GetComponent(required) == null)
                    {
                        Component added = AddComponentSilently(required);
                        if (added != null)
                        {
                            Lifecycle.Refresh(added);
                        }
                    }
                }
            }
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                return ReplaceTransform(componentType);
            }
            var component = (Component)ObjectCloner.CreateInstance(componentType);
            component.Attach(this);
            ComponentList.Add(component);
            return component;
        }

        /// <summary>
        /// Adding a Transform kind (a RectTransform) replaces the GameObject's Transform, keeping its
        /// place in the hierarchy and its local values.
        /// </summary>
        private Component ReplaceTransform(Type transformType)
        {
            if (transformType.IsInstanceOfType(TransformComponent))
            {
                return TransformComponent;
            }
            Transform old = TransformComponent;
            var replacement = (Transform)ObjectCloner.CreateInstance(transformType);
            replacement.Attach(this);
            replacement.TakeOver(old);
            ComponentList[ComponentList.IndexOf(old)] = replacement;
            TransformComponent = replacement;
            old.IsDestroyed = true;
            return replacement;
        }
        #endregion

        #region GetComponent
        public T GetComponent<T>()
        {
            foreach (Component component in ComponentList)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component component in ComponentList)
            {
                if (type.IsInstanceOfType(component))
                {
                    return component;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component component in ComponentList)
            {
                if (component is T found)
                {
                    results.Add(found);
                }
            }
        }

        /// <summary>
        /// Depth first over this GameObject and its children; only active ones unless includeInactive.
        /// </summary>
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return FirstComponent<T>(DepthFirst(this), includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            foreach (GameObject gameObject in DepthFirst(this))
            {
                if (includeInactive || gameObject.activeInHierarchy)
                {
                    results.AddRange(gameObject.GetComponents<T>());
                }
            }
        }

        /// <summary>
        /// This GameObject first, then its parents; only active ones unless includeInactive.
        /// </summary>
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return FirstComponent<T>(SelfAndParents(), includeInactive);
        }

        private IEnumerable<GameObject> SelfAndParents()
        {
            for (Transform current = TransformComponent; current != null; current = current.parent)
            {
                yield return current.gameObject;
            }
        }

        /// <summary>
        /// The first T on the GameObjects, in their order; inactive ones are passed over unless
        /// includeInactive.
        /// </summary>
        private static T FirstComponent<T>(IEnumerable<GameObject> gameObjects, bool includeInactive)
        {
            foreach (GameObject gameObject in gameObjects)
            {
                if ((includeInactive || gameObject.activeInHierarchy) && gameObject.GetComponent<T>() is T found)
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// The GameObject and all below it, depth first, parents before children.
        /// </summary>
        internal static IEnumerable<GameObject> DepthFirst(GameObject root)
        {
            var stack = new Stack<Transform>();
            stack.Push(root.transform);
            while (stack.Count > 0)
            {
                Transform current = stack.Pop();
                yield return current.gameObject;
                for (int i = current.ChildList.Count - 1; i >= 0; --i)
                {
                    stack.Push(current.ChildList[i]);
                }
            }
        }
        #endregion

        #region Find
        /// <summary>
        /// An active GameObject of the scene by name, or by path ("Parent/Child") from a root.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject gameObject in SceneObjects.ToArray())
            {
                if (!gameObject.activeInHierarchy || gameObject.IsAsset)
                {
                    continue;
                }
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    if (gameObject.transform.parent == null && path.StartsWith(gameObject.name + "/"))
                    {
                        Transform found = gameObject.transform.Find(path.Substring(gameObject.name.Length + 1));
                        if (found != null && found.gameObject.activeInHierarchy)
                        {
                            return found.gameObject;
                        }
                    }
                }
                else if (gameObject.name == name)
                {
                    return gameObject;
                }
            }
            return null;
        }

        #endregion

        #region Destruction
        /// <summary>
        /// Destroys this GameObject, its children and all their components now.
        /// </summary>
        internal void DestroyHierarchy()
        {
            if (IsDestroyed)
            {
                return;
            }
            var all = new List<GameObject>(DepthFirst(this));
            // OnDisable for everything that was enabled, then OnDestroy, as when Unity tears down.
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.ComponentList.ToArray())
                {
                    Lifecycle.Disable(component);
                }
            }
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.ComponentList.ToArray())
                {
                    Lifecycle.SendDestroy(component);
                }
            }
            TransformComponent.AttachSilently(null);
            foreach (GameObject gameObject in all)
            {
                foreach (Component component in gameObject.ComponentList)
                {
                    component.IsDestroyed = true;
                }
                gameObject.IsDestroyed = true;
                SceneObjects.Remove(gameObject);
            }
        }

        internal void DestroyComponent(Component component)
        {
            if (!ComponentList.Contains(component))
            {
                return;
            }
            Lifecycle.Disable(component);
            Lifecycle.SendDestroy(component);
            ComponentList.Remove(component);
            component.IsDestroyed = true;
        }
        #endregion
    }
}
