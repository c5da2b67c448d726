using UnityEngine;
using IXNOREN.General.Behaviors;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    /// <summary>
    /// When destroyed, clones itself, removes extraneous components, adds dissolve effect, and auto-destructs after one second.
    /// NOTE:  Lives on the same GameObject that has an Entity and Root MeshRenderer.
    /// </summary>
    public sealed class DissolveOnDestruction : EntityBehaviour
    {
        public override void OnEntityDestroyed()
        {
            // The clone copies the whole hierarchy, including this component.
            GameObject clonedObject = Instantiate(gameObject);

            // Detached from the parent so the world transform is copied straight across.
            clonedObject.transform.parent = null;
            clonedObject.transform.position = transform.position;
            clonedObject.transform.rotation = transform.rotation;
            clonedObject.transform.localScale = transform.localScale;

            // Strip everything but the mesh rendering components
            clonedObject.RemoveAllComponentsExcept(deep: true, typeof(MeshRenderer), typeof(MeshFilter));

            // Add dissolve behavior to all mesh renderers
            foreach (MeshRenderer r in clonedObject.GetComponentsInChildren<MeshRenderer>())
            {
                r.gameObject.AddComponent<DissolveEffect>();
            }

            // The clone deletes itself after one second.
            DestroyAfterTime timed = clonedObject.AddComponent<DestroyAfterTime>();
            timed.TimeToLive = 1f;
        }
    }
}
