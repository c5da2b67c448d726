// Stand-in for UnityEngine's MonoBehaviour: the base of the game's scripts. Its messages (Awake,
// OnEnable, Start, FixedUpdate, Update, LateUpdate, OnDisable, OnDestroy) are found by reflection as
// Unity finds them: instance methods of that name without parameters, public or not, declared on the
// script's class or inherited; the trigger messages (OnTriggerEnter, OnTriggerExit) likewise, with
// one Collider parameter.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Base class for scripts; the frame loop sends it the engine's messages.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal enum Message
        {
            Awake,
            OnEnable,
            Start,
            FixedUpdate,
            Update,
            LateUpdate,
            OnDisable,
            OnDestroy
        }

        private static readonly int MessageCount = Enum.GetValues(typeof(Message)).Length;
        private static readonly Dictionary<Type, MethodInfo[]> MessageMethods = new Dictionary<Type, MethodInfo[]>();
        private static readonly Dictionary<(Type, string), MethodInfo> ColliderMessageMethods = new Dictionary<(Type, string), MethodInfo>();

        internal bool AwakeSent;
        internal bool StartSent;
        internal bool EnabledSent;
        internal bool DestroySent;
        internal bool InLiveList;
        private Action[] Handlers;

        /// <summary>
        /// Calls the message's method if the script has one; an exception is logged, as Unity does.
        /// </summary>
        internal void SendMessageNow(Message message)
        {
            if (Handlers == null)
            {
                Handlers = CreateHandlers();
            }
            Action handler = Handlers[(int)message];
            if (handler == null)
            {
                return;
            }
            try
            {
                handler();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
            }
        }

        /// <summary>
        /// Calls a message that takes the other collider (OnTriggerEnter, OnTriggerExit) if the script has
        /// one; an exception is logged, as Unity does.
        /// </summary>
        internal void SendMessageNow(string name, Collider other)
        {
            MethodInfo method = FindColliderMessage(GetType(), name);
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(this, new object[] { other });
            }
            catch (TargetInvocationException exception)
            {
                Debug.LogException(exception.InnerException);
            }
        }

        private Action[] CreateHandlers()
        {
            MethodInfo[] methods = FindMessageMethods(GetType());
            var handlers = new Action[MessageCount];
            for (int i = 0; i < MessageCount; ++i)
            {
                MethodInfo method = methods[i];
                if (method != null && method.ReturnType == typeof(void))
                {
                    handlers[i] = method.CreateDelegate<Action>(this);
                }
            }
            return handlers;
        }

        /// <summary>
        /// For each message, the parameterless instance method of that name on the most derived class
        /// that declares one, below MonoBehaviour.
        /// </summary>
        private static MethodInfo[] FindMessageMethods(Type type)
        {
            lock (MessageMethods)
            {
                if (MessageMethods.TryGetValue(type, out MethodInfo[] methods))
                {
                    return methods;
                }
                methods = new MethodInfo[MessageCount];
                const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                for (int i = 0; i < MessageCount; ++i)
                {
                    string name = ((Message)i).ToString();
                    for (Type current = type; current != null && current != typeof(MonoBehaviour); current = current.BaseType)
                    {
                        MethodInfo method = current.GetMethod(name, flags, null, Type.EmptyTypes, null);
                        if (method != null && !method.IsGenericMethodDefinition)
                        {
                            methods[i] = method;
                            break;
                        }
                    }
                }
                MessageMethods[type] = methods;
                return methods;
            }
        }

        /// <summary>
        /// The instance method of that name taking one Collider, on the most derived class that declares
        /// one, below MonoBehaviour.
        /// </summary>
        private static MethodInfo FindColliderMessage(Type type, string name)
        {
            lock (ColliderMessageMethods)
            {
                if (!ColliderMessageMethods.TryGetValue((type, name), out MethodInfo method))
                {
                    const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    for (Type current = type; method == null && current != null && current != typeof(MonoBehaviour); current = current.BaseType)
                    {
                        method = current.GetMethod(name, flags, null, new[] { typeof(Collider) }, null);
                    }
                    ColliderMessageMethods[(type, name)] = method;
                }
                return method;
            }
        }
    }
}
