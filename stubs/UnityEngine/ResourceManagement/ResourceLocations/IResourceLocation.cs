// Stand-in for Addressables' IResourceLocation: where one asset is found (its key, internal id and
// type).
using System;

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// The location of one asset: the key it was found under, its internal id and its type.
    /// </summary>
    public interface IResourceLocation
    {
        string PrimaryKey { get; }

        string InternalId { get; }

        Type ResourceType { get; }
    }
}
