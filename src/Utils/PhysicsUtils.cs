/*
 * Wraps Unity physics queries (raycasts, sphere and box casts, box and sphere overlaps) so callers
 * get Lists sorted by distance, can drop hits on given GameObjects or Entities, and can strip
 * trigger colliders. Query methods call Physics, then pass results through OrderRaycastHitList or
 * OrderColliders and the TrimTriggers helpers. The from/to and Bounds overloads only convert their
 * arguments and forward to another overload. Other helpers estimate trigger contact points, pick
 * or copy contacts from a Collision, test point containment with axis rays, and fit a sphere or
 * axis-aligned box around an object's non-trigger colliders; no state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using IXNOREN.Entities;

namespace IXNOREN.Utils
{
    public static class PhysicsUtils
    {
        /// <summary>
        /// Unity's Ray constructor normalizes direction, so its length does not matter here;
        /// maxDistance alone sets how far the ray reaches.
        /// </summary>
        public static bool RaycastExclude(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit, int layerMask, bool trimTriggers, params GameObject[] excluding)
        {
            return RaycastExclude(new Ray(origin, direction), out hit, maxDistance, layerMask, trimTriggers, excluding);
        }

        /// <summary>
        /// Takes element 0 of the sorted, filtered list, so the answer is the closest hit that
        /// survived exclusion and trimming; with none it returns false and a default RaycastHit
        /// whose collider is null.
        /// </summary>
        public static bool RaycastExclude(Ray ray, out RaycastHit hit, float maxDistance, int layerMask, bool trimTriggers, params GameObject[] excluding)
        {
            List<RaycastHit> results = RaycastAllExclude(ray, maxDistance, layerMask, trimTriggers, excluding);
            if (results.Count > 0)
            {
                hit = results[0];
                return true;
            }

            hit = new RaycastHit();
            return false;
        }

        /// <summary>
        /// Steps run in this order: query every hit along the ray, drop hits whose GameObject is in
        /// excluding, sort by distance, then optionally remove trigger hits. TrimTriggers removes
        /// in place, so the sorted order survives it.
        /// </summary>
        public static List<RaycastHit> RaycastAllExclude(Ray ray, float maxDistance, int layerMask, bool trimTriggers, params GameObject[] excluding)
        {
            List<RaycastHit> results = new List<RaycastHit>();
            // No QueryTriggerInteraction is passed, so whether triggers come back follows the
            // project's default physics setting; trimTriggers is how callers drop them regardless
            // of that setting.
            RaycastHit[] hits = Physics.RaycastAll(ray, maxDistance, layerMask);
            if (hits.Length == 0)
            {
                return results;
            }

            // The Entity[] overload passes null here when it is given no entities.
            if (excluding.IsNullOrEmpty())
            {
                results.AddRange(hits);
            }
            else
            {
                // Each hit is checked against every excluded object, so the cost grows with the
                // number of hits times the number of exclusions.
                foreach (RaycastHit hit in hits)
                {
                    bool addHit = true;
                    for (int j = 0; j < excluding.Length; j++)
                    {
                        // hit.transform is the Transform of the attached Rigidbody when the
                        // collider has one, otherwise the collider's own, so a child collider
                        // under a Rigidbody is matched by the Rigidbody's GameObject. Only exact
                        // matches count; children of an excluded object are not filtered.
                        if (excluding[j] == (hit.transform.gameObject))
                        {
                            addHit = false;
                            break;
                        }
                    }

                    if (addHit)
                    {
                        results.Add(hit);
                    }
                }
            }

            if (results.Count != 0)
            {
                // RaycastAll returns hits in no set order; OrderBy sorts ascending by distance and
                // keeps equal-distance hits in their original order.
                results = results.OrderBy(h => h.distance).ToList();
            }

            if (trimTriggers)
            {
                TrimTriggers(results);
            }

            return results;
        }

        /// <summary>
        /// Converts entities to their GameObjects, skipping null entries and entries whose
        /// gameObject is null. If every entry is skipped, the array passed on is empty rather than
        /// null, and no hit is excluded.
        /// </summary>
        public static List<RaycastHit> RaycastAllExclude(Ray ray, float maxDistance, int layerMask, bool trimTriggers, params Entity[] excluding)
        {
            var excludingGameObjects = excluding.IsNullOrEmpty() ? null : new List<GameObject>(excluding.Length);
            if (excludingGameObjects != null)
            {
                for (var i = 0; i < excluding.Length; ++i)
                {
                    var go = excluding[i]?.gameObject;
                    if (go != null)
                    {
                        excludingGameObjects.Add(go);
                    }
                }
            }

            return RaycastAllExclude(ray, maxDistance, layerMask, trimTriggers, excludingGameObjects?.ToArray());
        }

        /// <summary>
        /// Same conversion for a List; the foreach means excluding itself must not be null, though
        /// null entries in it are skipped.
        /// </summary>
        public static List<RaycastHit> RaycastAllExclude(Ray ray, float maxDistance, int layerMask, bool trimTriggers, List<Entity> excluding)
        {
            var excludingGameObjects = new List<GameObject>();
            foreach (Entity entity in excluding)
            {
                var go = entity?.gameObject;
                if (go != null)
                {
                    excludingGameObjects.Add(go);
                }
            }

            return RaycastAllExclude(ray, maxDistance, layerMask, trimTriggers, excludingGameObjects.ToArray());
        }

        /// <summary>
        /// Sorts with OrderRaycastHitList, so orderedAscending false puts the farthest hit first.
        /// Trigger trimming runs after sorting and keeps that order.
        /// </summary>
        public static List<RaycastHit> RaycastAllOrdered(Ray ray, float maxDistance, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            var allHits = Physics.RaycastAll(ray, maxDistance, layerMask)?.ToList() ?? new List<RaycastHit>();
            OrderRaycastHitList(allHits, orderedAscending);
            if (trimTriggers)
            {
                TrimTriggers(allHits);
            }

            return allHits;
        }

        public static List<RaycastHit> SphereCastAllOrdered(Vector3 from, Vector3 direction, float radius, float maxDistance, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            // Unity takes radius before direction, hence the argument swap. Colliders already
            // overlapping the sphere at from come back with distance zero, so they sort first when
            // ascending.
            var allHits = Physics.SphereCastAll(from, radius, direction, maxDistance, layerMask)?.ToList() ?? new List<RaycastHit>();
            OrderRaycastHitList(allHits, orderedAscending);
            if (trimTriggers)
            {
                TrimTriggers(allHits);
            }

            return allHits;
        }

        /// <summary>
        /// Turns a segment into a sweep: from (0,0,0) and to (0,0,10) give direction (0,0,1) and
        /// distance 10. When from equals to, the direction is the zero vector and the distance is
        /// zero.
        /// </summary>
        public static List<RaycastHit> SphereCastAllOrdered(Vector3 from, Vector3 to, float radius, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            Vector3 toFrom = to - from;
            return SphereCastAllOrdered(from, toFrom.normalized, radius, toFrom.magnitude, layerMask, orderedAscending, trimTriggers);
        }

        /// <summary>
        /// extents is handed to Unity as halfExtents, so a 2×2×2 box needs (1,1,1). Ordering and
        /// trimming work as in SphereCastAllOrdered.
        /// </summary>
        public static List<RaycastHit> BoxCastAllOrdered(Vector3 center, Vector3 extents, Vector3 direction, Quaternion orientation, float maxDistance, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            var allHits = Physics.BoxCastAll(center, extents, direction, orientation, maxDistance, layerMask).ToList();
            OrderRaycastHitList(allHits, orderedAscending);
            if (trimTriggers)
            {
                TrimTriggers(allHits);
            }

            return allHits;
        }

        /// <summary>
        /// Segment form of the box cast, converted as in the SphereCastAllOrdered from/to overload;
        /// extents is still a half-size.
        /// </summary>
        public static List<RaycastHit> BoxCastAllOrdered(Vector3 from, Vector3 to, Vector3 extents, Quaternion orientation, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            Vector3 toFrom = to - from;
            return BoxCastAllOrdered(from, extents, toFrom.normalized, orientation, toFrom.magnitude, layerMask, orderedAscending, trimTriggers);
        }

        /// <summary>
        /// Bounds.extents is already half of Bounds.size, so it maps straight onto halfExtents;
        /// rotation comes from orientation, not from the Bounds.
        /// </summary>
        public static List<Collider> BoxOverlapOrdered(Bounds box, Quaternion orientation, int layerMask, bool orderedAscending, bool trimTriggers = false)
        {
            return BoxOverlapOrdered(box.center, box.extents, orientation, layerMask, orderedAscending, trimTriggers);
        }

        public static List<Collider> BoxOverlapOrdered(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, bool orderedAscending, bool trimTriggers = false)
        {
            // Here trimTriggers acts inside the query: Ignore drops triggers, and otherwise
            // Collide includes them even if the project default would skip them. The list is then
            // sorted by pivot distance, see OrderColliders.
            var allColliders = Physics.OverlapBox(center, halfExtents, orientation, layerMask, trimTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide)?.ToList() ?? new List<Collider>();
            if (allColliders.Count == 0)
            {
                return allColliders;
            }

            OrderColliders(allColliders, center, orderedAscending);
            return allColliders;
        }

        public static bool IsThereBoxOverlap(Bounds box, Quaternion orientation, int layerMask, bool trimTriggers = false)
        {
            return IsThereBoxOverlap(box.center, box.extents, orientation, layerMask, trimTriggers);
        }

        public static bool IsThereBoxOverlap(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask, bool trimTriggers = false)
        {
            // Answers yes or no without building a list; it is true as soon as any collider
            // overlaps the box.
            return Physics.CheckBox(center, halfExtents, orientation, layerMask, trimTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
        }

        public static List<Collider> SphereOverlapOrdered(Vector3 position, float radius, int layerMask, bool orderedAscending = true, bool trimTriggers = false)
        {
            // Same pattern as BoxOverlapOrdered: triggers are filtered in the query, then
            // colliders are sorted by pivot distance from position.
            var allColliders = Physics.OverlapSphere(position, radius, layerMask, trimTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide)?.ToList() ?? new List<Collider>();
            if (allColliders.Count == 0)
            {
                return allColliders;
            }

            OrderColliders(allColliders, position, orderedAscending);
            return allColliders;
        }

        public static bool IsThereSphereOverlap(Vector3 position, float radius, int layerMask, bool trimTriggers = false)
        {
            // Yes/no version of SphereOverlapOrdered with the same trigger handling.
            return Physics.CheckSphere(position, radius, layerMask, trimTriggers ? QueryTriggerInteraction.Ignore : QueryTriggerInteraction.Collide);
        }

        /// <summary>
        /// Sorts the caller's list in place by RaycastHit.distance. List.Sort is not stable, so
        /// hits at equal distance may end up in either order.
        /// </summary>
        public static void OrderRaycastHitList(List<RaycastHit> allHits, bool orderedAscending)
        {
            allHits.Sort((RaycastHit a, RaycastHit b) =>
            {
                return orderedAscending ? a.distance.CompareTo(b.distance) : b.distance.CompareTo(a.distance);
            });
        }

        public static void OrderColliders(List<Collider> allColliders, Vector3 origin, bool orderedAscending)
        {
            allColliders.Sort((Collider a, Collider b) =>
            {
                // Distance is measured to each collider's transform position (its pivot), not to
                // its nearest surface. From origin (0,0,0), a wall with its pivot at (10,0,0)
                // ranks after a small box at (3,0,0), even if the wall's face is at x = 1.
                // Distances are recomputed on every comparison.
                float aDistance = Vector3.Distance(origin, a.transform.position);
                float bDistance = Vector3.Distance(origin, b.transform.position);
                return orderedAscending ? aDistance.CompareTo(bDistance) : bDistance.CompareTo(aDistance);
            });
        }

        /// <summary>
        /// Returns a new list of the non-trigger colliders; the input array is left unchanged.
        /// </summary>
        public static List<Collider> TrimTriggers(Collider[] colliders)
        {
            List<Collider> newColliders = new List<Collider>(colliders.Length);
            foreach (Collider col in colliders)
            {
                if (!col.isTrigger)
                {
                    newColliders.Add(col);
                }
            }

            return newColliders;
        }

        /// <summary>
        /// List version of the above; it also returns a new list and leaves the input alone.
        /// </summary>
        public static List<Collider> TrimTriggers(List<Collider> colliders)
        {
            var newColliders = new List<Collider>(colliders.Count);
            foreach (var col in colliders)
            {
                if (!col.isTrigger)
                {
                    newColliders.Add(col);
                }
            }

            return newColliders;
        }

        /// <summary>
        /// Unlike the Collider overloads, this edits the list in place. Walking from the end means
        /// RemoveAt never shifts an element that still has to be checked.
        /// </summary>
        public static void TrimTriggers(List<RaycastHit> hits)
        {
            for (var i = hits.Count - 1; i >= 0; --i)
            {
                if (hits[i].collider.isTrigger)
                {
                    hits.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Removes trigger hits unless the trigger's layer bit is set in layerMask; non-trigger
        /// hits always stay. A trigger on layer 8 is kept when layerMask contains 1 &lt;&lt; 8 =
        /// 256 and removed when it does not.
        /// </summary>
        public static void TrimTriggersExcept(List<RaycastHit> hits, int layerMask)
        {
            for (var i = hits.Count - 1; i >= 0; --i)
            {
                if (hits[i].collider.isTrigger && ((layerMask & (1 << hits[i].collider.gameObject.layer)) == 0))
                {
                    hits.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Estimates a contact between two colliders without a Collision: first the point on a
        /// closest to b's pivot, then the point on b closest to that. point is that spot on b, and
        /// normal runs from it toward a's point. If both points coincide, normalized yields the
        /// zero vector, and so does normal. Always returns true.
        /// </summary>
        public static bool GetTriggerCollisionInfo(Collider a, Collider b, out Vector3 point, out Vector3 normal)
        {
            Vector3 aPoint = a.ClosestPoint(b.transform.position);
            Vector3 bPoint = b.ClosestPoint(aPoint);
            Vector3 aSurfaceOffset = bPoint - aPoint;
            Vector3 aSurfaceOffsetDirection = aSurfaceOffset.normalized;

            point = bPoint;
            normal = -aSurfaceOffsetDirection;

            return true;
        }

        /// <summary>
        /// Linear scan starting with index 0 as the best; the strict &lt; keeps the lower index
        /// when two contacts are equally close.
        /// </summary>
        public static ContactPoint GetNearestContactPoint(Vector3 point, Collision collision)
        {
            var closestDistance = float.MaxValue;
            var closestIndex = 0;
            for (int i = 0; i < collision.contactCount; ++i)
            {
                var newDistance = Vector3.Distance(point, collision.GetContact(i).point);
                if (newDistance < closestDistance)
                {
                    closestIndex = i;
                    closestDistance = newDistance;
                }
            }

            return collision.GetContact(closestIndex);
        }

        /// <summary>
        /// Fits a sphere around the axis-aligned world bounds of the non-trigger colliders on go
        /// and its children (inactive children only if inactiveChildren). Min (0,0,0) and max
        /// (2,2,1) give center (1,1,0.5) and radius half the diagonal, 3 × 0.5 = 1.5. Returns false
        /// with zero center and radius when go is null or has no non-trigger collider.
        /// </summary>
        public static bool CalculateEnvelopingSphere(GameObject go, out Vector3 center, out float radius, bool inactiveChildren = false)
        {
            center = Vector3.zero;
            radius = 0.0f;
            var colliders = go?.GetComponentsInChildren<Collider>(inactiveChildren)?.ToList();

            var hasValidColliders = false;
            // The ?. chain makes colliders null for a null go, and a null Count compares as not
            // greater than zero, so that case reaches the false return.
            if (colliders?.Count > 0)
            {
                foreach (var col in colliders)
                {
                    if (!col.isTrigger)
                    {
                        hasValidColliders = true;
                        break;
                    }
                }
            }

            if (!hasValidColliders)
            {
                return false;
            }

            // The ±1e9 sentinels are replaced by the first real bounds; the check above guarantees
            // at least one non-trigger collider, so they never reach the result.
            var extentsMin = new Vector3(1e9f, 1e9f, 1e9f);
            var extentsMax = new Vector3(-1e9f, -1e9f, -1e9f);
            foreach (var col in colliders)
            {
                if (!col.isTrigger)
                {
                    extentsMin = MathUtils.Min(extentsMin, col.bounds.min);
                    extentsMax = MathUtils.Max(extentsMax, col.bounds.max);
                }
            }

            center = MathUtils.MidPoint(extentsMin, extentsMax);
            radius = Vector3.Distance(extentsMin, extentsMax) * 0.5f;

            return true;
        }

        /// <summary>
        /// Gathers colliders and fails in the same cases as CalculateEnvelopingSphere, but returns
        /// a Bounds. With useIdentityRotation, each collider contributes its local shape from
        /// GetIdentityBounds, moved to its transform position, instead of its rotated world-space
        /// bounds.
        /// </summary>
        public static bool CalculateEnvelopingBox(GameObject go, out Bounds box, bool inactiveChildren = false, bool useIdentityRotation = false)
        {
            box = new Bounds();
            var colliders = go?.GetComponentsInChildren<Collider>(inactiveChildren)?.ToList();

            var hasValidColliders = false;
            if (colliders?.Count > 0)
            {
                foreach (var col in colliders)
                {
                    if (!col.isTrigger)
                    {
                        hasValidColliders = true;
                        break;
                    }
                }
            }

            if (!hasValidColliders)
            {
                return false;
            }

            // A single collider must be the non-trigger one found above, so its bounds are used
            // directly without the min/max fold.
            if (colliders.Count == 1)
            {
                if (useIdentityRotation)
                {
                    box = GetIdentityBounds(colliders[0]);
                    box.center += colliders[0].transform.position;
                }
                else
                {
                    box = colliders[0].bounds;
                }

                return true;
            }

            var extentsMin = new Vector3(1e9f, 1e9f, 1e9f);
            var extentsMax = new Vector3(-1e9f, -1e9f, -1e9f);
            if (useIdentityRotation)
            {
                foreach (var col in colliders)
                {
                    if (!col.isTrigger)
                    {
                        var colBounds = GetIdentityBounds(col);
                        colBounds.center += col.transform.position;
        
                        extentsMin = MathUtils.Min(extentsMin, colBounds.min);
                        extentsMax = MathUtils.Max(extentsMax, colBounds.max);
                    }
                }
            }
            else
            {
                foreach (var col in colliders)
                {
                    if (!col.isTrigger)
                    {
                        extentsMin = MathUtils.Min(extentsMin, col.bounds.min);
                        extentsMax = MathUtils.Max(extentsMax, col.bounds.max);
                    }
                }
            }

            // The box spans the merged corners: min (-1,0,0) and max (3,2,2) give center (1,1,1)
            // and size (4,2,2).
            var center = MathUtils.MidPoint(extentsMin, extentsMax);
            var size = extentsMax - extentsMin;
            box = new Bounds(center, size);

            return true;
        }

        /// <summary>
        /// Returns a collider's shape as a Bounds in its local frame, without world rotation. A box
        /// uses its center and size, a sphere a cube of side 2 × radius (radius 0.5 gives 1×1×1),
        /// and a mesh its shared mesh's bounds. Any other collider type logs a warning and falls
        /// back to world-space collider.bounds.
        /// </summary>
        public static Bounds GetIdentityBounds(this Collider collider)
        {
            if (collider is BoxCollider box)
            {
                return new Bounds(box.center, box.size);
            }

            if (collider is CapsuleCollider capsule)
            {
                return new Bounds(capsule.center, new Vector3(capsule.radius * 2, capsule.height + capsule.radius * 2, capsule.radius * 2));
            }

            if (collider is SphereCollider sphere)
            {
                return new Bounds(sphere.center, new Vector3(sphere.radius * 2, sphere.radius * 2, sphere.radius * 2));
            }

            if (collider is MeshCollider mesh)
            {
                return mesh.sharedMesh.bounds;
            }

            Logger.Warning("Using unimplemented GetIdentityBounds");
            return collider.bounds;
        }

        /// <summary>
        /// A point counts as inside only if rays cast back toward it from maxDistance away along
        /// all six axis directions hit the collider before reaching it. One miss returns false.
        /// </summary>
        public static bool IsPointInCollider(Collider collider, Vector3 point, float maxDistance = 1000f)
        {
            var origins = new[] 
            { 
                Vector3.up,
                Vector3.down,
                Vector3.left,
                Vector3.right,
                Vector3.forward,
                Vector3.back,
            };

            for (var i = 0; i < origins.Length; ++i)
            {
                // Collider.Raycast tests only this collider, ignoring layers and other objects.
                // Each ray starts maxDistance out along one axis and is exactly maxDistance long,
                // so it ends at point. For a unit cube at the origin and point (0,0,0), the
                // downward ray from (0,1000,0) hits the top face at distance 999.5.
                if (!collider.Raycast(new Ray(point + origins[i] * maxDistance, -origins[i]), out _, maxDistance))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies each contact's point and normal into SimpleContactPoint objects in a new list
        /// owned by the caller; a null collision gives an empty list.
        /// </summary>
        public static List<SimpleContactPoint> GetContactPoints(Collision collision)
        {
            if (collision == null)
            {
                return new List<SimpleContactPoint>();
            }
            
            var contactPoints = new List<SimpleContactPoint>(collision.contactCount);
            for (var i = 0; i < collision.contactCount; ++i)
            {
                var contactPoint = collision.GetContact(i);
                contactPoints.Add(new SimpleContactPoint(contactPoint.point, contactPoint.normal));
            }

            return contactPoints;
        }
    }

    /// <summary>
    /// Mutable holder for a contact point and normal; the parameterless constructor leaves both as
    /// the zero vector.
    /// </summary>
    public sealed class SimpleContactPoint
    {
        public Vector3 Point;
        public Vector3 Normal;

        public SimpleContactPoint()
        {
        }

        public SimpleContactPoint(Vector3 point, Vector3 normal)
        {
            Point = point;
            Normal = normal;
        }
    }
}
