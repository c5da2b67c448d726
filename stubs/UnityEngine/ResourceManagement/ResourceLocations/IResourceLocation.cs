// Stand-in for Addressables' IResourceLocation: where one asset is found (its key and internal id).
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// The location of one asset: the key it was found under and its internal id.
    /// </summary>
    public interface IResourceLocation
    {
        string PrimaryKey { get; }

        string InternalId { get; }
    }
}
