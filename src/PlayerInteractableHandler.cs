/*
 * Chooses each physics step what the player can interact with. It first looks along the camera
 * view for an interactable within range. Only when nothing is targeted that way does it search
 * around the player, preferring objects in front and otherwise taking the entry with the lowest
 * Distance. Both paths call OnInteractHoverExit on the old object and OnInteractHoverEnter on the
 * new one, then raise static change events. GetInteractable prefers the targeted object over the
 * proximity one.
 */
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Input;
using IXNOREN.Interactables;
using IXNOREN.Utils;
using Logger = IXNOREN.Logger;

namespace IXNOREN
{
    public class PlayerInteractableHandler : IXNORENBehaviour
    {
        /// <summary>
        /// Camera hits beyond this distance end the search.
        /// </summary>
        private const float MaxTargetRange = 10;

        public delegate void OnInteractableHoverChange(IInteractable from, IInteractable to, GameObject toGo);

        public delegate void OnInteractableProximityChange(IInteractable from, IInteractable to, GameObject toGo);

        /// <summary>
        /// Static, so subscribers receive changes from every instance of this handler.
        /// </summary>
        public static event OnInteractableHoverChange InteractableHoverChangeEvent;
        public static event OnInteractableProximityChange InteractableProximityChangeEvent;

        public IInteractable TargettedInteractable { get; private set; }

        public GameObject TargettedInteractableGo { get; private set; }

        public IInteractable ProximityInteractable { get; private set; }

        public GameObject ProximityInteractableGo { get; private set; }

        public PlayerController Player { get; private set; }

        /// <summary>
        /// Radius of the overlap sphere used by the proximity search.
        /// </summary>
        public float ProximityRadius { get; private set; } = 3;

        private void Start()
        {
            Player = gameObject.GetComponent<PlayerController>();
        }

        private void FixedUpdate()
        {
            UpdateTargettedInteractable();

            // Proximity is refreshed only when nothing is aimed at. While a target holds, the
            // proximity slot keeps the value the target update left.
            if (TargettedInteractable == null)
                UpdateProximityInteractable();
        }

        public IInteractable GetInteractable() =>
            TargettedInteractable ?? ProximityInteractable;

        private void UpdateTargettedInteractable()
        {
            var hoveredObjects = Systems.PlayerData.PlayerCameraController.GetViewIntersections(true);
            var fromInteractable = TargettedInteractable;
            var (toInteractable, toInteractableGo) = GetFirstTargettedInteractable(hoveredObjects);

            // No change. Depart early.
            if (toInteractable == null && fromInteractable == null)
                return;

            // State not changed. Depart early.
            if (toInteractable == fromInteractable)
                return;

            // The old target is cleared first, so the next comparison is against null, and
            // OnInteractHoverEnter runs exactly when the new target is non-null.
            AlertOnHoverExit();

            if (toInteractable != TargettedInteractable)
                AlertOnHoverEnter(toInteractable, toInteractableGo);

            // If the new target is also the proximity candidate, the proximity slot is cleared
            // without an exit call, so that object is not told hover ended while it is being aimed
            // at. A different proximity object does get its exit call.
            if (toInteractable != null && toInteractable != ProximityInteractable)
                AlertOnProximityExit();
            else if (toInteractable != null)
                ProximityInteractable = null;

            InteractableHoverChangeEvent?.Invoke(fromInteractable, toInteractable, toInteractableGo);
        }

        private void AlertOnHoverExit()
        {
            // The exception is swallowed so the state below is still reset.
            try {
                TargettedInteractable?.OnInteractHoverExit();
            } catch {
                // OnInteractHoverExit can throw if object is destroyed.
            }

            TargettedInteractable = null;
            TargettedInteractableGo = null;
        }

        private void AlertOnHoverEnter(IInteractable currentHovered, GameObject currentHoveredGo)
        {
            TargettedInteractableGo = currentHoveredGo;
            TargettedInteractable = currentHovered;
            TargettedInteractable.OnInteractHoverEnter();
        }

        /// <summary>
        /// Walks the view intersections in the order supplied. An interactable reporting
        /// IsInteractable wins, and a trigger collider is passed through. Any other collider blocks
        /// and ends the search, including an interactable that is currently not interactable.
        /// Example: a trigger at 2 and a door at 4 return the door, but a wall at 3 between them
        /// returns nothing.
        /// </summary>
        private (IInteractable, GameObject) GetFirstTargettedInteractable(
            List<CameraRayIntersection> hoveredObjects)
        {
            (IInteractable, GameObject) ret = (null, null);

            if (hoveredObjects == null || hoveredObjects.Count == 0)
                return ret;

            foreach (var intersection in hoveredObjects) {
                // Searching parents lets a collider on a child object resolve to an interactable
                // on an ancestor.
                var interactable = intersection.Collider.gameObject.GetComponentInParent<IInteractable>();
                var behaviour = interactable as Behaviour;

                if (intersection.HitInfo.distance > MaxTargetRange)
                    break;

                if (interactable != null && interactable.IsInteractable()) {
                    ret.Item1 = interactable;
                    ret.Item2 = behaviour.gameObject;
                    break;
                }

                if (intersection.Collider.isTrigger)
                    continue;

                break;
            }

            return ret;
        }

        private void UpdateProximityInteractable()
        {
            var fromInteractable = ProximityInteractable;
            var nearbyInteractables = GetNearbyInteractables();

            // Example: entries with Angle 0.7 and 0.3 yield the 0.7 entry. If every Angle is 0 or
            // below, the entry with the smallest Distance is taken instead.
            var mostLikelyInteractableToInteractWith = GetNearbyInterableInGeneralDirection(nearbyInteractables);
            if (mostLikelyInteractableToInteractWith == null)
                mostLikelyInteractableToInteractWith = GetNearestNearbyInteractable(nearbyInteractables);

            var (toInteractable, toInteractableGo) = (mostLikelyInteractableToInteractWith?.Interactable,
                mostLikelyInteractableToInteractWith?.GameObject);

            // No change. Depart early.
            if (toInteractable == null && fromInteractable == null)
                return;

            // State not changed. Depart early.
            if (toInteractable == fromInteractable)
                return;

            AlertOnProximityExit();

            // This method runs only with no target, so the comparison is against null and any
            // non-null candidate gets OnInteractHoverEnter.
            if (toInteractable != TargettedInteractable)
                AlertOnProximityEnter(toInteractable, toInteractableGo);

            InteractableProximityChangeEvent?.Invoke(fromInteractable, toInteractable, toInteractableGo);
        }

        private List<ProximityInteractableInfo> GetNearbyInteractables()
        {
            // The layer mask and flags are passed straight through to PhysicsUtils.
            var nearby = PhysicsUtils.SphereOverlapOrdered(Player.transform.position, ProximityRadius,
                LayerMasks.Except(8), true, false);

            var nearbyInteractables = new List<ProximityInteractableInfo>(nearby.Count);
            // Forward is flattened onto the horizontal plane, so looking up or down does not
            // change which objects count as in front.
            var lookDirectionGeneral = Systems.PlayerData.PlayerCamera.transform.forward;
            lookDirectionGeneral.y = 0;
            lookDirectionGeneral.Normalize();

            foreach (var col in nearby) {
                var interactable = col.gameObject.GetComponentInParent<IInteractable>();

                // Interactables returning false from AllowProximityInteraction are skipped.
                if (interactable == null || !interactable.AllowProximityInteraction())
                    continue;

                nearbyInteractables.Add(new ProximityInteractableInfo(Player.transform.position, lookDirectionGeneral,
                    interactable, col.gameObject));
            }

            return nearbyInteractables;
        }

        private ProximityInteractableInfo GetNearbyInterableInGeneralDirection(
            List<ProximityInteractableInfo> nearbyInteractables)
        {
            ProximityInteractableInfo bestItem = null;
            // Angle is a dot product of unit or zero vectors, so it lies between -1 and 1. The
            // strict comparison keeps the first of equal values.
            var mostDirectlyInFrontAngle = -1f;

            foreach (var proximityInteractable in nearbyInteractables) {
                if (proximityInteractable.Angle <= mostDirectlyInFrontAngle)
                    continue;

                mostDirectlyInFrontAngle = proximityInteractable.Angle;
                bestItem = proximityInteractable;
            }

            // A best Angle of 0 or below means nothing lies in front of the player's side line, so
            // null is returned and the caller falls back.
            if (mostDirectlyInFrontAngle <= 0)
                return null;

            return bestItem;
        }

        private ProximityInteractableInfo GetNearestNearbyInteractable(
            List<ProximityInteractableInfo> nearbyInteractables)
        {
            ProximityInteractableInfo nearestInteractable = null;
            var minDistance = float.MaxValue;

            foreach (var proximityInteractable in nearbyInteractables) {
                // The strict comparison keeps the first of equal distances, and an empty list
                // returns null.
                if (proximityInteractable.Distance >= minDistance)
                    continue;

                minDistance = proximityInteractable.Distance;
                nearestInteractable = proximityInteractable;
            }

            return nearestInteractable;
        }

        private void AlertOnProximityExit()
        {
            try {
                ProximityInteractable?.OnInteractHoverExit();
            } catch {
                // OnInteractHoverExit can throw if object is destroyed.
            }

            ProximityInteractable = null;
            ProximityInteractableGo = null;
        }

        private void AlertOnProximityEnter(IInteractable currentProximity, GameObject currentProximityGo)
        {
            ProximityInteractableGo = currentProximityGo;
            ProximityInteractable = currentProximity;
            ProximityInteractable.OnInteractHoverEnter();
        }

        private sealed class ProximityInteractableInfo
        {
            public IInteractable Interactable { get; private set; }
            public GameObject GameObject { get; private set; }

            public float Distance { get; private set; }

            public float Angle { get; private set; }

            public ProximityInteractableInfo(Vector3 playerPosition, Vector3 playerForward,
                IInteractable interactable, GameObject go)
            {
                Interactable = interactable;
                GameObject = go;
                // Height is zeroed and the vector normalised before Distance and Angle are taken,
                // so only the horizontal direction remains.
                var proximityVector = go.transform.position - playerPosition;
                proximityVector.y = 0;
                proximityVector.Normalize();
                Distance = proximityVector.magnitude;
                // 1 means straight ahead, 0 to the side and -1 behind.
                Angle = Vector3.Dot(playerForward, proximityVector);
            }
        }
    }
}
