using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	/// <summary>
	/// Component describing a placeable structure or decor piece. Instances on prefabs act as the
	/// shared description, read through BuildableDictionary.GetSharedDescriptor by entity id.
	/// </summary>
	public sealed class BuildableDescriptor : EntityBehaviour
	{
		#region Properties
		/// <summary>
		/// A unique identifier that can be set after saving to distinguish between two unique instances of the same prefab.
		/// </summary>
		private string Id { get; set; }

		/// <summary>
		/// The buildable's name that is used by components such as the 'Build Preview'.
		/// </summary>
		public string Name;

		/// <summary>
		/// The buildable's description.
		/// </summary>
		public string Description;

		/// <summary>
		/// The buildable's icon.
		/// </summary>
		public Texture2D Icon;

		/// <summary>
		/// The buildables general type it falls under.
		/// </summary>
		public BuildType BuildType;

		/// <summary>
		/// The buildables decor type it falls under.
		/// </summary>
		public DecorType DecorType;

		/// <summary>
		/// What set this buildable belongs to.
		/// </summary>
		public BuildSet Set;

		/// <summary>
		/// How to build it.
		/// </summary>
		public Recipe Recipe;
		#endregion

		#region Context Properties
		/// <summary>
		/// Overwrites the default build overlap check. This is necessary sometimes for complex collider objects, or for objects with unnecessary mesh details, making optimization.
		/// </summary>
		public BoxCollider BuildColliderOverride;

		/// <summary>
		/// Allows adjusting the extents with which overlaps are checked, once
		/// </summary>
		public Vector3 BuildExtentsModifier = Vector3.one;

		/// <summary>
		/// Should offset origin on relative rotation.
		/// </summary>
		public bool ShouldOffsetOriginOnRelativeRotation;

		/// <summary>
		/// The parallel origin offset.
		/// </summary>
		public Vector3 ParallelOriginOffset;

		/// <summary>
		/// The anti parallel origin offset.
		/// </summary>
		public Vector3 AntiParallelOriginOffset;

		/// <summary>
		/// The perpendicular origin offset.
		/// </summary>
		public Vector3 PerpendicularOriginOffset;

		/// <summary>
		/// The 'Snap' point on this buildable to check against.
		/// </summary>
		public PlacementPoint PlacementPoint;

		/// <summary>
		/// Snap points will not be found against BuildableTypes contained in this hashset.
		/// </summary>
		public HashSet<BuildType> IgnoreCollisionsWith;

		/// <summary>
		/// If this buildable has any snap point bundles, buildables/decor meeting the criteria of one must snap to it in order to be functional.
		/// </summary>
		public bool MustSnap;

		/// <summary>
		/// If in 'insert' mode (This is experimental) this buildable descriptor will only allow other buildable types to insert into it.
		/// </summary>
		public HashSet<BuildType> BuildTypeWhitelist;

		/// <summary>
		/// If in 'insert' mode (This is experimental) this buildable descriptor will only allow other decor types to insert into it.
		/// </summary>
		public HashSet<DecorType> DecorTypeWhitelist;

		/// <summary>
		/// Create a relative rotation instead. Don't use in conjunction with snap rotations.
		/// </summary>
		public bool HasForcedRelativeRotation;

		/// <summary>
		/// The forced relative rotation.
		/// </summary>
		public Vector3 ForcedRelativeRotation = Vector3.zero;

		/// <summary>
		/// The bundles of 'Snap' points on this buildable descriptor.
		/// </summary>
		public List<SnapPointBundle> SnapPointBundles = new List<SnapPointBundle>();

		/// <summary>
		/// List of entities that will be spawned after this buildable is destroyed.
		/// </summary>
		public List<SpawnDescriptor> SpawnsOnDestruction = new List<SpawnDescriptor>();

		/// <summary>
		/// The number of ticks to spawn all entities in SpawnsOnDestruction.
		/// </summary>
		public int SpawnDelayTicks = 1;

		/// <summary>
		/// Used to store invalid areas relative to this parent descriptors position.
		/// </summary>
		public List<ExclusionArea> ExclusionAreas = new List<ExclusionArea>();

		// This is here to enable updated the read-only exclusion areas with the 'Update Exclusion Areas' button.
		public int ExclusionAreasCount;

		/// <summary>
		/// Determines whether to flip the icon on the z axis. Useful for walls with specular decals front and back, or similar.
		/// </summary>
		public bool FlipIconZ;

		/// <summary>
		/// The visual indicators for exclusion regions placed in the editor. Used to update the actual list above.
		/// </summary>
		public List<ExclusionReference> ExclusionReferences = new List<ExclusionReference>();
		#endregion

		#region UnityEngine
		/// <summary>
		/// base.Start runs first so the entity setup is done before layer, normal and snap bundle
		/// preparation.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			// Setting this in the prefab didn't work. Thanks unity.
			gameObject.layer = 7;

			// The snap normal is normalized once here, so later dot products and offsets along it
			// assume unit length.
			if (PlacementPoint != null)
			{
				PlacementPoint.Normal.Normalize();
			}

			// Each bundle is prepared once at start, so bundles added after Start are not prepared
			// by this method.
			if (SnapPointBundles?.Count > 0)
			{
				foreach (SnapPointBundle spBundle in SnapPointBundles)
				{
					spBundle.Prepare();
				}
			}
		}

		/// <summary>
		/// Retrieves the nearest snap point on the target descriptor.
		/// </summary>
		public static (float distance, Vector3 point, Vector3 normal) GetNearestSnapPoint(Vector3 positionWS, float snapRadius, BuildType buildType, BuildableDescriptor targetDescriptor, Transform targetTransform)
		{
			(float distance, Vector3 point, Vector3 normal) nearestSnapPoint = (float.MaxValue, Vector3.zero, Vector3.up);

			// Compare against ALL bounds in target.
			if (targetDescriptor.SnapPointBundles?.Count > 0)
			{
				// Scans every bundle on the target that applies to the queried build type and
				// keeps one winner. If none apply, the result stays (float.MaxValue, zero, up), so
				// callers should test the distance before using the point.
				foreach (SnapPointBundle spBundle in targetDescriptor.SnapPointBundles)
				{
					if (spBundle.AppliesTo(buildType))
					{
						foreach (SnapPoint snapPoint in spBundle.SnapPoints)
						{
							Vector3 snapPointWS = targetTransform.position + targetTransform.rotation * snapPoint.Position;
							Vector3 snapPointNormalWS = targetTransform.rotation * snapPoint.Normal;
							// The distance is the gap between two spheres, so it can be negative
							// when they overlap. Example: centres 1.0 apart, query radius 0.3 and
							// bundle radius 0.5 give 1.0 - 0.3 - 0.5 = 0.2.
							float distance = (snapPointWS - positionWS).magnitude - snapRadius - spBundle.SnapRadius;

							// Ties within 0.0001 are settled by facing rather than by order, so
							// the result does not depend on the order of the bundles.
							if (MathUtils.FloatEquals(distance, nearestSnapPoint.distance, 0.0001f))
							{
								// Distances were equal, use the snap point that was facing the actual position in question the most.
								Vector3 normalToTarget = (positionWS - snapPointWS).normalized; // Direction from snap point to query, not the other way around.
								// The first tie compares against the initial Vector3.up normal, so
								// only a tie with a real earlier point weighs two snap points
								// against each other.
								float previousDot = Vector3.Dot(normalToTarget, nearestSnapPoint.normal);
								float dot = Vector3.Dot(normalToTarget, snapPointNormalWS);

								// The current snap point is more directional to the direction of the query point to the other snap position.
								if (dot > previousDot)
								{
									nearestSnapPoint.distance = distance;
									nearestSnapPoint.point = snapPointWS;
									nearestSnapPoint.normal = snapPointNormalWS;
								}
							}
							// Current distance is closer.
							else if (distance < nearestSnapPoint.distance)
							{
								nearestSnapPoint.distance = distance;
								nearestSnapPoint.point = snapPointWS;
								// This matches snapPointNormalWS computed above, so both branches
								// store the same world-space normal.
								nearestSnapPoint.normal = targetTransform.rotation * snapPoint.Normal;
							}
						}
					}
				}
			}

			// The returned point and normal are in world space, built from targetTransform's
			// position and rotation rather than from the descriptor's own transform.
			return nearestSnapPoint;
		}

		private void OnDrawGizmosSelected()
		{
			if (PlacementPoint != null)
			{
				Vector3 pointPosition = transform.position + transform.rotation * PlacementPoint.Position;
				Vector3 pointNormal = transform.rotation * PlacementPoint.Normal;

				Gizmos.color = Color.red;
				Gizmos.DrawSphere(pointPosition, .1f);
				Gizmos.DrawWireSphere(pointPosition, .25f);
				Gizmos.DrawLine(pointPosition, pointPosition + pointNormal * 0.5f);
			}

			// Snap Point bundles.
			foreach (SnapPointBundle spSet in SnapPointBundles)
			{
				// Bundles are drawn in world space from this object's transform, in the same way
				// the placement point above is drawn.
				spSet.OnDrawGizmos(transform.position, transform.rotation);
			}
		}
		#endregion

		#region Functions
		/// <summary>
		/// Finding must run before updating, because the update rebuilds the areas only from the
		/// references list that the find step fills.
		/// </summary>
		public void RefreshExclusionAreas()
		{
			ButtonFindExclusionReferences();
			ButtonUpdateExclusionAreas();
		}

		/// <summary>
		/// Finds all exclusion references in children and adds them to the list.
		/// </summary>
		private void ButtonFindExclusionReferences()
		{
			// The list is cleared first so repeated refreshes don't add the same reference twice.
			ExclusionReferences.Clear();
			AddExclusionReferenceChildren(gameObject);
		}

		/// <summary>
		/// Goes through all children recursively and adds any objecs referenced to the list.
		/// </summary>
		private void AddExclusionReferenceChildren(GameObject current)
		{
			if (current == null)
			{
				return;
			}

			ExclusionReference reference = current.GetComponent<ExclusionReference>();

			if (reference != null)
			{
				ExclusionReferences.Add(reference);
			}

			// Recursion is depth-first and includes this object itself, so the list holds
			// references from the whole hierarchy.
			foreach (Transform transform in current.transform)
			{
				AddExclusionReferenceChildren(transform.gameObject);
			}
		}

		/// <summary>
		/// Clears all stored exclusion areas and updates it with the references currently stored.
		/// </summary>
		private void ButtonUpdateExclusionAreas()
		{
			// The areas and their count are rebuilt together so the count shown in the editor
			// always equals the number of non-null areas kept.
			ExclusionAreas.Clear();
			ExclusionAreasCount = 0; // Read-only count shown in editor.
			foreach (ExclusionReference reference in ExclusionReferences)
			{
				ExclusionArea area = reference.ToExclusionArea();
				if (area != null)
				{
					ExclusionAreas.Add(area);
					ExclusionAreasCount++;
				}
			}
		}
		#endregion
	}
}
