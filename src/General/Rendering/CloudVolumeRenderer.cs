/*
 * Registers the object with CloudVolumePass on Start, falling back to its own MeshFilter if none
 * is assigned, and unregisters it when destroyed.
 */
namespace IXNOREN.General.Rendering
{
    using UnityEngine;
    using IXNOREN.General.Rendering.RenderFeature;

    public sealed class CloudVolumeRenderer : IXNORENBehaviour
    {
        public MeshFilter MeshFilter;

        void Start()
        {
            this.MeshFilter = this.MeshFilter ?? this.GetComponent<MeshFilter>();
            CloudVolumePass.AddCloudVolume(this);
        }
        void OnDestroy() => CloudVolumePass.RemoveCloudVolume(this);
    }
}
