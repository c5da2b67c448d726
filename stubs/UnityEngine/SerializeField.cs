// Stand-in for UnityEngine's SerializeField: marks a private field as serialized; Instantiate copies such fields.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Serializes a private field.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
