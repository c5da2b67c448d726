/*
 * Keeps a stripped-down ghost copy of a buildable so placement can be previewed without spawning
 * and destroying the real entity. Initialize takes an already-created object and owns it from then
 * on. It reads the object's descriptor and collider, caches bounds and identity, and strips the
 * object down to colliders, meshes and the descriptor. Reset destroys that object and clears every
 * cached value, so each Initialize starts from a clean state.
 */
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	/// <summary>
	/// Temporary data to allow placing/ghost/replace logic seem quicker than its actually being spawned and destroyed.
	/// </summary>
	public sealed class BuildablePreview
	{
		#region Properties
		public GameObject PreviewInstance { get; private set; }
		public BuildableDescriptor SharedDescriptor { get; private set; }
		public BuildType BuildType { get; private set; }
		public string Id { get; private set; }
		public string Name { get; private set; } // For display.
		public Vector3 Center { get; private set; }
		public Vector3 Extents { get; private set; }
		public Vector3 Position { get; set; }
		public Quaternion Rotation { get; set; }
		public bool ValidPosition { get; set; }
		public Collider Collider { get; private set; }
		#endregion

		public void Initialize(GameObject prefab, bool maintainTransform)
		{
			// Destroys any previous ghost first; with maintainTransform true, the last Position
			// and Rotation survive so a swapped ghost stays where the old one was.
			Reset(maintainTransform);

			PreviewInstance = prefab;

			if (PreviewInstance == null)
			{
				Debug.LogError("Failed to initialize BuildablePreview: Failed to instantiate temporary prefab copy.");
				// Calls Reset without maintainTransform, so a failed Initialize also zeroes
				// Position and Rotation.
				Reset();
				return;
			}

			Entity entity = PreviewInstance.GetComponent<Entity>();

			BuildableDescriptor descriptor = PreviewInstance.GetComponent<BuildableDescriptor>();
			// BuildColliderOverride, when set, replaces the root collider, so Center and Extents
			// come from that box instead.
			Collider colliderComponent = descriptor != null && descriptor.BuildColliderOverride != null ? descriptor.BuildColliderOverride : PreviewInstance.GetComponent<Collider>();

			if (descriptor == null || colliderComponent == null)
			{
				Debug.LogError($"Failed to initialize BuildablePreview: Collider ({colliderComponent}) and/or Descriptor ({descriptor}) is null.");
				Reset();
				return;
			}

			if (descriptor.ExclusionAreas?.Count == 0 || descriptor.ExclusionAreas[0].Collider == null)
			{
				// Exclusion areas are rebuilt from child ExclusionReference objects when the list
				// is empty or its first entry has no collider.
				descriptor.RefreshExclusionAreas();
			}

			BuildType = descriptor.BuildType;
			Id = entity.Id;
			Name = descriptor.Name;
			SharedDescriptor = descriptor;

			// Bounds are read before components are stripped, in world space at the instance's
			// current pose.
			Center = colliderComponent.bounds.center;
			Extents = colliderComponent.bounds.extents;
			Collider = colliderComponent;

			RemoveUnnecessaryComponents();

			OutlineRenderer.EnableOutlineOn(PreviewInstance, Color.white, 3f);
		}

		private void RemoveUnnecessaryComponents()
		{
			// Generalized components to remove from all buildables.
			PreviewInstance.RemoveAllComponentsExcept(true, typeof(Collider), typeof(SphereCollider), typeof(BoxCollider), typeof(CapsuleCollider), typeof(MeshCollider), typeof(MeshFilter), typeof(MeshRenderer), typeof(BuildableDescriptor));

			// Every remaining collider is made a trigger on layer 2; a MeshCollider is made convex
			// first because Unity only allows triggers on convex mesh colliders.
			Collider[] colliders = PreviewInstance.GetComponentsInChildren<Collider>();

			// Gutting it for only the relevant components.
			foreach (Collider collider in colliders)
			{
				if (collider is MeshCollider meshCollider)
				{
					meshCollider.convex = true;
				}

				collider.isTrigger = true;
				collider.gameObject.layer = 2;
			}
		}

		public void Reset(bool maintainTransform = false)
		{
			if (PreviewInstance != null)
			{
				OutlineRenderer.DisableOutlineOn(PreviewInstance);
				// Destroy is deferred by Unity, so the reference is cleared at once to keep later
				// calls from touching the dying object.
				Object.Destroy(PreviewInstance);
				PreviewInstance = null;
			}

			BuildType = BuildType.Unknown;
			Id = null;
			Collider = null;
			SharedDescriptor = null;
			Name = null;
			Center = Vector3.zero;
			Extents = Vector3.zero;
			Position = maintainTransform ? Position : Vector3.zero;
			Rotation = maintainTransform ? Rotation : Quaternion.identity;
			ValidPosition = false;
		}
	}
}
