using System;
using System.Collections.Generic;

namespace IXNOREN.Utils
{
    /// <summary>
    /// Builds instances of the concrete subtypes of T by their FactoryId. On construction it
    /// creates one instance of every concrete subtype through its parameterless constructor
    /// (non-public ones included) to read the FactoryId; when two types report the same id, the
    /// later one wins. Build then calls the public constructor that takes the given arguments.
    /// </summary>
    public sealed class Factory<T> where T : class, IFactoryBuildable
    {
        private readonly Dictionary<object, Type> Types = new Dictionary<object, Type>();

        public Factory()
        {
            foreach (Type type in AssemblyUtils.GetAllOfTypeInAssembly<T>())
            {
                try
                {
                    if (Activator.CreateInstance(type, true) is T instance && instance.FactoryId != null)
                    {
                        Types[instance.FactoryId] = type;
                    }
                }
                catch (Exception exc)
                {
                    Logger.CatchMessage(exc, $"Exception caught while populating Factory<{typeof(T).Name}> for '{type.Name}'");
                }
            }
        }

        /// <summary>
        /// A new instance of the type registered for id, or null, with an error logged, when none
        /// is or its constructor fails.
        /// </summary>
        public T Build(object id, params object[] args)
        {
            if (id == null || !Types.TryGetValue(id, out Type type))
            {
                Logger.Error($"Factory<{typeof(T).Name}> has no type for id '{id}'.");
                return null;
            }

            try
            {
                return Activator.CreateInstance(type, args) as T;
            }
            catch (Exception exc)
            {
                Logger.CatchMessage(exc, $"Exception caught while building '{type.Name}' in Factory<{typeof(T).Name}>");
            }

            return null;
        }
    }
}
