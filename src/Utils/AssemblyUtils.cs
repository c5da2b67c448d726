/*
 * Finds, by reflection over every assembly loaded in the current AppDomain, the concrete types
 * that are assignable to a given type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IXNOREN.Utils
{
    public static class AssemblyUtils
    {
        public static List<Type> GetAllOfTypeInAssembly<T>()
        {
            return GetAllOfTypeInAssembly(typeof(T));
        }

        public static List<Type> GetAllOfTypeInAssembly(Type type)
        {
            var types = new List<Type>();
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                // An assembly whose GetTypes throws is skipped whole instead of failing the
                // search.
                try 
                {
                    // Interfaces and abstract classes, which both report IsAbstract, are excluded,
                    // and so is the type itself.
                    var subTypes  = assembly.GetTypes().Where(p => type.IsAssignableFrom(p) && !p.GetTypeInfo().IsAbstract && p != type);
                    types.AddRange(subTypes);
                }
                catch
                {
                }
            }

            return types;
        }
    }
}
