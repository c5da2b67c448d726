// Stand-in for Addressables' ResourceLocationBase: a plain IResourceLocation.
using System;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// A location made from a name (the primary key), an internal id, a provider id and a type.
    /// </summary>
    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string name, string id, string providerId, Type t)
        {
            PrimaryKey = name;
            InternalId = id;
            ProviderId = providerId;
            ResourceType = t;
        }

        public string PrimaryKey { get; }

        public string InternalId { get; }

        public string ProviderId { get; }

        public Type ResourceType { get; }

        public override string ToString() => InternalId;
    }
}
