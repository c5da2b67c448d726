/*
 * Reflection helpers that list an object's instance fields or properties, chosen by visibility
 * flags and filtered by member type.
 */
using System.Collections.Generic;
using System.Reflection;

namespace IXNOREN.Utils
{
    public static class ReflectionUtils
    {
        /// <summary>
        /// Looks up fields on obj's runtime type and keeps those whose type is assignable to T, so
        /// T = Component also returns Rigidbody fields. localOnly adds DeclaredOnly and drops
        /// inherited fields. If both visibility flags are false, only Instance is set and
        /// reflection returns nothing. A null obj gives an empty list.
        /// </summary>
        public static List<FieldInfo> GetFields<T>(this object obj, bool publicFields = true, bool nonPublicFields = true, bool localOnly = true)
        {
            var type = typeof(T);
            var fields = new List<FieldInfo>();
            if (obj != null)
            {
                FieldInfo[] fieldInfos = obj.GetType().GetFields(BindingFlags.Instance | (publicFields ? BindingFlags.Public : 0) | (nonPublicFields ? BindingFlags.NonPublic : 0) | (localOnly ? BindingFlags.DeclaredOnly : 0));
                for (var i = 0; i < fieldInfos?.Length; ++i)
                {
                    var field = fieldInfos[i];
                    if (type.IsAssignableFrom(field.FieldType))
                    {
                        fields.Add(field);
                    }
                }
            }

            return fields;
        }

        /// <summary>
        /// Binding flags are built the same way as in GetFields, and a null obj again gives an
        /// empty list.
        /// </summary>
        public static List<PropertyInfo> GetProperties(this object obj, bool publicProps = true, bool nonPublicProps = true, bool localOnly = true)
        {
            var type = typeof(System.Type);
            var props = new List<PropertyInfo>();
            if (obj != null)
            {
                PropertyInfo[] propInfos = obj.GetType().GetProperties(BindingFlags.Instance | (publicProps ? BindingFlags.Public : 0) | (nonPublicProps ? BindingFlags.NonPublic : 0) | (localOnly ? BindingFlags.DeclaredOnly : 0));
                for (var i = 0; i < propInfos?.Length; ++i)
                {
                    var prop = propInfos[i];
                    if (type.IsAssignableFrom(prop.PropertyType))
                    {
                        props.Add(prop);
                    }
                }
            }

            return props;
        }
    }
}
