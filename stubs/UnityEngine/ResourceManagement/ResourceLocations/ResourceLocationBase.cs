// Stand-in for Addressables' ResourceLocationBase: a plain IResourceLocation.
namespace UnityEngine.ResourceManagement.ResourceLocations
{
    /// <summary>
    /// A location made from a name (the primary key) and an internal id.
    /// </summary>
    public class ResourceLocationBase : IResourceLocation
    {
        public ResourceLocationBase(string name, string id)
        {
            PrimaryKey = name;
            InternalId = id;
        }

        public string PrimaryKey { get; }

        public string InternalId { get; }

        public override string ToString() => InternalId;
    }
}
