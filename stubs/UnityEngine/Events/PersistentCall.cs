// Stand-in for a persistent listener of UnityEngine.Events, as the inspector wires one and Unity
// serializes it with its event: the target component, the name of the target's method and the Object
// argument the method is called with (the inspector's Object mode, which the game's handlers take).
// A destroyed target is skipped, as in Unity.
using System;
using System.Reflection;

namespace UnityEngine.Events
{
    /// <summary>
    /// One call that an event makes to a method chosen in the inspector.
    /// </summary>
    [Serializable]
    public sealed class PersistentCall
    {
        public Object Target;
        public string MethodName;
        public Object Argument;

        internal void Invoke()
        {
            if (Target == null)
            {
                return;
            }
            Type argumentType = Argument != null ? Argument.GetType() : typeof(Object);
            MethodInfo method = Target.GetType().GetMethod(MethodName, new[] { argumentType })
                ?? throw new MissingMethodException(Target.GetType().FullName, MethodName);
            method.Invoke(Target, new object[] { Argument });
        }
    }
}
