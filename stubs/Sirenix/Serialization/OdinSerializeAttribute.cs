// Stand-in for Odin Serializer's OdinSerializeAttribute: marks a field or property for Odin's serializer;
// no effect here.
using System;

namespace Sirenix.Serialization
{
    /// <summary>
    /// Serialization marker; it does nothing.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public sealed class OdinSerializeAttribute : Attribute
    {
    }
}
