using System.Collections.Generic;
using UnityEngine;
using IXNOREN.General.Rendering;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
    /// <summary>
    /// Deals with the buildable preview object placement and target locating
    /// </summary>
    public sealed class BuildableTargetSystem
    {
        /// <summary>
        /// Back-reference to the owning manager, used for buildable lookups; set once in the
        /// constructor.
        /// </summary>
        public BuildManager BuildManager {get; private set; }

        /// <summary>
        /// Holds the buildable currently aimed at; cleared whenever the aim moves off it so its
        /// outline and reference do not go stale.
        /// </summary>
        public BuildableTarget Target {get; private set; } = new BuildableTarget();

        const float BuildLocationSpherecastRadius = 0.2f;
        /// <summary>
        /// Aim hits farther than this many units are ignored, both for the camera ray and the
        /// spherecast.
        /// </summary>
        const float MaxBuildDistance = 15.0f;
        /// <summary>
        /// Must match BuildManager's own BuildableLayer, since both decide what counts as a
        /// buildable by this layer.
        /// </summary>
        const int BuildableLayer = 7;

        public BuildableTargetSystem(BuildManager parent)
        {
            BuildManager = parent;
        }

        /// <summary>
        /// Returns false only when nothing can be targeted; true with preview.ValidPosition false
        /// means a position was found but is blocked, unsnapped or unaffordable.
        /// </summary>
        public bool GetBuildLocation(CameraController playerCamera, BuildablePreview preview)
        {
            // Reset first so every early return leaves the preview marked invalid.
            preview.ValidPosition = false;

            bool mayBeAdjusted;
            if(!FindTargetBuildLocation(playerCamera, preview, out mayBeAdjusted))
            {
                return false;
            }

            bool snappedToOtherSnap;
            // Snapping runs after the aim position is set, because the snap search measures from
            // preview.Position.
            AdjustPositionForSnapping(preview, out snappedToOtherSnap);

            // All three checks use the snapped position; the open-space result set during
            // targeting is overwritten here.
            preview.ValidPosition = IsPositionOpen(preview.Position, preview) &&
                                    IsPlacementPositionValid(preview) && 
                                    HasMandatorySnap(preview, snappedToOtherSnap);
            
            if(preview.ValidPosition && preview.SharedDescriptor.Recipe != null)
            {//Check recipe if one is assigned                

                // Cost is checked only after the spatial checks pass, so an unaffordable piece
                // shows as invalid even in an open spot.
                preview.ValidPosition = preview.SharedDescriptor.Recipe.AreRecipeRequirementsMet(GameManager.Instance.PlayerData.Player);
            }

            return true;
        }

        /// <summary>
        /// Targeted snaps on the aimed buildable win over any snap found by overlap; the overlap
        /// search runs only if the first finds nothing.
        /// </summary>
        void AdjustPositionForSnapping(BuildablePreview preview, out bool foundSnap)
        {
            foundSnap = false;

            Vector3 toOtherSnap;
            Transform snappedTransform;

            //Get nearest snaps
            if(GetNearestTargettedSnap(preview, out toOtherSnap, out snappedTransform) || 
               GetNearestOverlappedGlobalSnap(preview, out toOtherSnap, out snappedTransform))
            {
                //Adjust preview position for snap
                preview.Position += toOtherSnap;

                //Take the snapped transform's rotation if the descriptor forces a relative rotation
                if(preview.SharedDescriptor.HasForcedRelativeRotation)
                {
                    // The forced rotation is applied relative to the snapped object, e.g. a
                    // (0,90,0) offset turns the preview a quarter turn from the snapped piece.
                    preview.Rotation = snappedTransform.rotation;
                    preview.Rotation = preview.Rotation * Quaternion.Euler(preview.SharedDescriptor.ForcedRelativeRotation);
                }
                
                //We snapped something
                foundSnap = true;    
            }
        }

        /// <summary>
        /// isTargetOpen is never set true here, so callers cannot rely on it.
        /// </summary>
        bool FindTargetBuildLocation(CameraController playerCamera, BuildablePreview preview, out bool isTargetOpen)
        {
            isTargetOpen = false;
            RaycastHit raycastHit;
            if(FindTargetViaRaycast(playerCamera, preview, out raycastHit))
            {//Raycast found target
                
                // Raycast success already set preview position and target; the boxcast is skipped.
                return true;
            }

            //If not, attempt a boxcast towards target, hoping we hit whatever Target holds.
            if(FindTargetViaBoxCast(playerCamera, preview, raycastHit))
            {
                // The boxcast is fed the failed ray's hit, which is default, so it falls back to
                // Target.BuildableGo and casts along the camera's view.
                return true;
            }

            //Target disappeared
            Target.Clear();
            // Clearing here removes the outline from the last target when aim leaves everything.
            return false;
        }

        bool FindTargetViaRaycast(CameraController playerCamera, BuildablePreview preview, out RaycastHit raycastHit)
        {
            bool hitIsBuildable;
            // Fails when neither the camera ray nor the spherecast hit anything in range.
            if(!GetTargetHitFromRayOrSphereCast(playerCamera, out raycastHit, out hitIsBuildable))
            {//No hit, return failure
                return false;
            }

            //Raycast/spherecast found target, good to go! (or at least good to get set up for a snap);
            
            //Get a tentative position from target hit          
            Vector3 tentativePosition = raycastHit.point;

            //Raycast was successfull, so try to adjust the point for edge snaps
            if(hitIsBuildable)
            {
                // Only buildable hits get edge offsets, so snap corners line up with existing
                // pieces but not with terrain.
                AdjustOriginForEdgeOffset(preview, ref raycastHit, ref tentativePosition);
            }            


            //Set the new Target
            SetTargetFromHitCollider(raycastHit.collider);

            //Check for any incidental adjustments required by preview rotation relative to new normal
            AdjustOriginForRotation(preview, ref raycastHit, ref tentativePosition);

            //Adjust preview position
            preview.Position = tentativePosition;
            // Provisional; GetBuildLocation recomputes validity after snapping.
            preview.ValidPosition = IsPositionOpen(tentativePosition, preview);

            return true;
        }

        /// <summary>
        /// Casts a ray through the camera, then spherecasts along the view if no buildable was hit, to better show we've got _something_ to build on.
        /// The results of this determine where to look for _additional_ Buildables to build off!
        /// </summary>
        bool GetTargetHitFromRayOrSphereCast(CameraController playerCamera, out RaycastHit targetHit, out bool hitBuildable)
        {
            // Default hit has a null collider, which the checks below treat as "no hit".
            targetHit = new RaycastHit();
            
            //Cast a ray through the camera to a maximum of MaxBuildDistance, if there is a hit, set it to be where the target is looking
            List<CameraRayIntersection> intersections = playerCamera.GetViewIntersections(false);

            //Raycast through camera
            if(intersections.Count > 0 && intersections[0].HitInfo.distance <= MaxBuildDistance)
            {
                // Only the nearest view intersection is used, and only within MaxBuildDistance.
                targetHit = intersections[0].HitInfo;
            }

            //No buildable hit, spherecast in the same direction, starting ahead of the camera by its BoundsRadius
            hitBuildable = BuildManager.IsBuildable(targetHit.collider?.gameObject);
            // A non-buildable ray hit is kept unless the spherecast finds a buildable, so terrain
            // still works as a build surface.
            if(targetHit.collider == null || !hitBuildable)
            {          
                // Starting BoundsRadius ahead of the camera keeps the sphere from beginning inside
                // the camera's own volume.
                Vector3 start = playerCamera.transform.position + (playerCamera.transform.forward * playerCamera.BoundsRadius);
                var spherecastHits = PhysicsUtils.SphereCastAllOrdered(start, playerCamera.transform.forward, BuildLocationSpherecastRadius,
                                                                                MaxBuildDistance, LayerMasks.ExceptPlayerVolumeRaycast,
                                                                                /*queryTriggersIgnored*/true,
                                                                                /*queryTriggersHits*/true);

                foreach(var hit in spherecastHits)
                {
                    // Zero-distance hits are sphere overlaps at the start point and give no usable
                    // point or normal, so they are skipped.
                    if(MathUtils.IsZero(hit.distance) ||  !BuildManager.IsBuildable(hit.collider.gameObject))
                    {
                        continue;
                    }

                    // Hits are ordered, so the first buildable hit is the nearest one.
                    targetHit = hit;
                    hitBuildable = true;
                    break;
                }
            }            

            return targetHit.collider != null;
        }

        /// <summary>
        /// Shifts the origin so the preview snap point facing back into the hit surface lands on
        /// the hit point.
        /// </summary>
        Vector3 AdjustOriginForEdgeOffset(BuildablePreview preview, ref RaycastHit raycastHit, ref Vector3 tentativePosition)
        {
            //Hit something, first try to substitute any relevant edge snaps
            float distanceToOffsetPoint = float.MaxValue;
            Vector3 offsetForOrigin = Vector3.zero;

            // Null or empty bundles leave the offset zero, so the position is unchanged.
            if(preview.SharedDescriptor.SnapPointBundles?.Count > 0)
            {
                foreach (SnapPointBundle snapBundle in preview.SharedDescriptor.SnapPointBundles)
                {
                    foreach(SnapPoint snapPoint in snapBundle.SnapPoints)
                    {
                        Vector3 snapNormalWS = preview.Rotation * snapPoint.Normal;

                        //Check for anti-parallel
                        if(Vector3.Dot(snapNormalWS, raycastHit.normal) < -0.9f)
                        {
                            //Sanity compare to hit point so we only substitute for the corner closest to the impact
                            Vector3 offsetPointWS = preview.Rotation * snapPoint.Position;
                            // tentativePosition cancels out, so this is just the length of the
                            // rotated snap offset from the preview origin.
                            float distanceToOffset = (tentativePosition + offsetPointWS - tentativePosition).magnitude;
                            if(distanceToOffset < distanceToOffsetPoint)
                            {
                                distanceToOffsetPoint = distanceToOffset;
                                offsetForOrigin = offsetPointWS;
                            }
                        }
                    }
                }            
            }      

            // Subtracting moves the chosen snap point, not the origin, onto the hit point.
            tentativePosition = tentativePosition - offsetForOrigin;      
            return tentativePosition;
        }

        void AdjustOriginForRotation(BuildablePreview preview, ref RaycastHit raycastHit, ref Vector3 tentativePosition)
        {
            // Descriptors without this flag keep the raw hit position.
            if(!preview.SharedDescriptor.ShouldOffsetOriginOnRelativeRotation)
            {
                return;
            }

            Vector3 hitNormal = raycastHit.normal;

            //if zero, there is no rotation offset from game object's rotation, same as its global up
            Vector3 previewFacingNormal = preview.Rotation * new Vector3(0.0f, 0.0f, 1.0f);
            
            // The hit normal is compared with the preview's local forward (Z), not its up vector,
            // with a 0.0001 tolerance.
            var rotationType = MathUtils.DotClassify(ref hitNormal, ref previewFacingNormal, 0.0001f);

            Vector3 originOffset = Vector3.zero;
            switch(rotationType)
            {
                case MathUtils.DotClassification.Parallel:
                {//Hit floor, rotate forward
                    originOffset = preview.SharedDescriptor.ParallelOriginOffset;
                    break;
                }
                case MathUtils.DotClassification.AntiParallel:
                {
                    originOffset = preview.SharedDescriptor.AntiParallelOriginOffset;
                    break;
                }
                case MathUtils.DotClassification.Perpendicular:
                {//Wall, rotate up
                    originOffset = preview.SharedDescriptor.PerpendicularOriginOffset;
                    break;
                }
                case MathUtils.DotClassification.Transitive:
                {//Something between, no offset
                    break;
                }
            }


            // The offset is in preview-local space, so it is rotated into world space before being
            // added.
            tentativePosition = tentativePosition + (preview.Rotation * originOffset);
        }

        /// <summary>
        /// Changes the outline and target only when a different object is hit, so re-aiming at the
        /// same piece does no work.
        /// </summary>
        void SetTargetFromHitCollider(Collider collider)
        {
            if(collider == null)
            {//Hit nothing
                Target.Clear();
                return;
            }

            GameObject hitGo = collider.gameObject;
            
            if(hitGo == Target.BuildableGo)
            {//Already hit this mesh
                return;
            }

            //New object!
            Target.Clear();

           // Only the buildable layer becomes a target; other hits leave Target cleared.
           if(hitGo.layer == BuildableLayer)
            {//Buildable layer hit
                (BuildableReference reference, GameObject buildable) = this.BuildManager.GetBuildableReferenceFor(hitGo);
                if(reference != null)
                {
                    //Assign target data
                    Target.BuildableGo = buildable;
                    Target.BuildableReference = reference;

                    //Add outline
                    OutlineRenderer.EnableOutlineOn(Target.BuildableGo, Colors.BuildableTargetOutlineColor, 3.0f);
                }
            }
        }

        bool FindTargetViaBoxCast(CameraController playerCamera, BuildablePreview preview, RaycastHit raycastHit)
        {
            // Prefers the object under the ray; otherwise keeps tracking the last target so aim
            // near its edge still finds it.
            GameObject target = raycastHit.collider?.gameObject ?? Target.BuildableGo;
            if(target == null)
            {//Couldn't find any target, even with box cast
                return false;
            }

            //BoxCast through camera

            Vector3 originCenterGlobal = playerCamera.transform.position;

            // The failed ray gives no usable point, so the cast follows the camera's view direction.
            Vector3 direction = playerCamera.transform.forward;

            Vector3 targetCenter = preview.Center;
            // The preview centre is rotated into world space so it can be subtracted from the hit
            // location.
            targetCenter = preview.Rotation * targetCenter;

            Vector3 extents = preview.Extents;
            Quaternion rotation = preview.Rotation;

            // The descriptor modifier scales the box per axis before the cast.
            extents = MathUtils.Multiply(extents, preview.SharedDescriptor.BuildExtentsModifier);

            List<RaycastHit> boxcastedHits = PhysicsUtils.BoxCastAllOrdered(originCenterGlobal, originCenterGlobal + (direction * MaxBuildDistance), extents, rotation, 
                                                                        LayerMasks.ExceptPlayerVolumeRaycast,
                                                                        /*queryTriggersIgnored*/true,
                                                                        /*queryTriggersHits*/true);
            
            RaycastHit? selectedRaycastHit = null;
            foreach(RaycastHit bcHit in boxcastedHits)
            {
                // Only hits on the tracked target count; a closer hit on another object does not
                // replace it.
                if(bcHit.collider.gameObject == target)
                {
                    selectedRaycastHit = bcHit;
                    break;
                }
            }

            if(selectedRaycastHit == null)
            {//Didn't hit current target, clear it
                // Losing the target here also drops its outline.
                Target.Clear();
                return false;
            }

            SetTargetFromHitCollider(selectedRaycastHit.Value.collider);

            Vector3 directionNormalized = direction.normalized;
            Vector3 boxCastTarget = playerCamera.transform.position + (directionNormalized * selectedRaycastHit.Value.distance);
            // Moves the preview back by its centre so the box centre, not the origin, sits at the
            // hit distance along the aim.
            Vector3 boxCastedPosition = boxCastTarget - targetCenter;

            preview.Position = boxCastedPosition;
            preview.ValidPosition = IsPositionOpen(boxCastedPosition, preview);

            return true;
        }

        /// <summary>
        /// Finds the closest SnapPoint in preview to the nearest SnapPoint of the current Target
        /// 
        /// Process:
        /// Check every SnapPoint in preview.SharedDescriptor against the nearest SnapPoint of the Target's descriptor
        /// </summary>
        bool GetNearestTargettedSnap(BuildablePreview preview, out Vector3 toOtherSnap, out Transform snappedTransform)
        {
            bool snappedToOne = false;

            toOtherSnap = Vector3.zero;
            snappedTransform = null;
            // Needs both a targeted buildable and preview snap bundles; otherwise no targeted snap
            // is possible.
            if(Target.BuildableReference == null || !(preview.SharedDescriptor.SnapPointBundles?.Count > 0))
            {
                return snappedToOne;
            }

            // Only the position and normal of the target's snap point nearest the preview origin
            // are used; each preview snap is matched against that one point.
            var (_, tPointPosWS, tNormalWS) = BuildableDescriptor.GetNearestSnapPoint(preview.Position, 1.0f, preview.BuildType, Target.SharedBuildableDesriptor, Target.BuildableGo.transform);

            float distanceToClosestSnap = float.MaxValue;
            foreach (SnapPointBundle snapInfo in preview.SharedDescriptor.SnapPointBundles)
            {
                // Bundles whose filter excludes the target's build type take no part in this snap.
                if(!snapInfo.AppliesTo(Target.BuildableReference.BuildType))
                {//Target's buildtype is not used or allowed vs current snaps
                    continue;
                }

                foreach(SnapPoint previewSnap in snapInfo.SnapPoints)
                {
                    Vector3 previewSnapWS = preview.Position + (preview.Rotation * previewSnap.Position);
                    Vector3 previewSnapNormalWS = preview.Rotation * previewSnap.Normal;

                    // Only preview snaps facing roughly opposite the target snap may join it, so
                    // faces meet face to face.
                    if(Vector3.Dot(previewSnapNormalWS, tNormalWS) >= -0.9f)
                    {//Not antiparallel, can skip this one
                        continue;
                    }

                    //Compare
                    float distance = (previewSnapWS-tPointPosWS).magnitude;
                    // A candidate is compared against the best accepted one, so a blocked closer
                    // candidate does not hide a farther open one.
                    if(distance >= distanceToClosestSnap)
                    {//No closer than current, skip it
                        continue;
                    }
                    
                    //Get candidate
                    Vector3 provisionalToSnap = tPointPosWS - previewSnapWS;
                    // The preview is moved so this preview snap point lands exactly on the target
                    // snap point.
                    Vector3 targetProvisionalPosition = preview.Position + provisionalToSnap;

                    //Check open position for candidate
                    //No buildtype snap filter is casted on the preview's open space!!!
                    if(IsPositionOpen(targetProvisionalPosition, preview))
                    {//Change to it!
                        snappedToOne = true;
                        distanceToClosestSnap = distance;
                        toOtherSnap = provisionalToSnap;
                        snappedTransform = Target.BuildableGo.transform;
                    }
                }
            }

            // toOtherSnap and snappedTransform hold the closest open candidate only when this
            // returns true.
            return snappedToOne;
        }

        /// <summary>
        /// Finds nearest snaps from the SnapPointBundles of the preview, using the overlapped buildable's BuildType as a filter on SnapPointBundle
        /// </summary>
        bool GetNearestOverlappedGlobalSnap(BuildablePreview preview, out Vector3 toOtherSnap, out Transform snappedTransform)
        {
            toOtherSnap = Vector3.zero;
            snappedTransform = null;

            bool snappedToOne = false;
            // Every candidate is measured from the unsnapped position, not from an earlier
            // candidate.
            Vector3 targetOriginalPosition = preview.Position;
            float distanceToClosestSnap = float.MaxValue;
            BuildType buildType = BuildType.Unknown;

            Vector3 provisionalToSnap = Vector3.zero;

            if(!(preview.SharedDescriptor.SnapPointBundles?.Count > 0))
            {//No snaps
                return false;
            }

            foreach (SnapPointBundle snapBundle in preview.SharedDescriptor.SnapPointBundles)
            {
                foreach(SnapPoint privewSP in snapBundle.SnapPoints)
                {
                    Vector3 previewSnapWS = preview.Position + (preview.Rotation * privewSP.Position);

                    // Looks for buildables within the bundle's snap radius of each preview snap
                    // point.
                    Collider[] collisions = Physics.OverlapSphere(previewSnapWS, snapBundle.SnapRadius, LayerMasks.OnlyBuildable);
                    for(int i = 0; i < collisions.Length; i++)
                    {//Compare against each overlapped buildable
                        GameObject gameObject = collisions[i].gameObject;

                        //Gotta have it, check gameobject for buildable reference
                        BuildableReference buildableReference = this.BuildManager.GetBuildableReferenceFor(gameObject.gameObject).Item1;

                        //No buildable? not a valid collider!
                        if(buildableReference == null || 
                           //collider is itself?
                           gameObject.gameObject == preview.PreviewInstance ||
                           //mine but not in the build type??
                           !snapBundle.AppliesTo(buildableReference.BuildType))
                        {
                            continue;
                        }

                        //Look for the nearest SnapPoint from the position of this preview snap
                        (float snappedDist, Vector3 buildableSnapPointPositionWS, Vector3 buildableSnapPointNormalWS) = BuildableDescriptor.GetNearestSnapPoint(previewSnapWS, snapBundle.SnapRadius, preview.BuildType, this.BuildManager.BuildableDescriptors.GetSharedDescriptor(buildableReference.Entity.Id), buildableReference.transform);

                        // !(snappedDist > 0) admits only distances of zero or less, so a positive
                        // nearest distance is never accepted.
                        if(!(snappedDist > 0) && snappedDist < distanceToClosestSnap)
                        {//Found a new closest snap, track it via toOtherSnap
                            provisionalToSnap = buildableSnapPointPositionWS - previewSnapWS;
                            Vector3 targetProvisionalPosition = targetOriginalPosition + provisionalToSnap;

                            // A candidate is kept only if the moved preview would sit in free
                            // space.
                            if(IsPositionOpen(targetProvisionalPosition, preview))
                            {
                                snappedToOne = true;
                                distanceToClosestSnap = snappedDist;
                                toOtherSnap = provisionalToSnap;
                                buildType = buildableReference.BuildType;
                                // The overlapped collider's own transform, which may be a child,
                                // supplies any forced relative rotation.
                                snappedTransform = collisions[i].gameObject.transform;
                            }
                        }
                    }
                }
            }

            return snappedToOne;
        }

        /// <summary>
        /// Offsets a wall-to-wall snap so the two walls meet as a corner instead of overlapping.
        /// </summary>
        void AdjustSnapOffsetForPerpendicularWallOnWall(BuildablePreview preview, BuildType nearestSnapBuildType, Vector3 snapNormalWS, ref Vector3 toOtherSnap)
        {//Only applies to a wall snapping onto a wall
            if(preview.SharedDescriptor.BuildType != BuildType.Wall || nearestSnapBuildType != BuildType.Wall)
            {
                return;
            }

            //Check the snap normal against the preview's forward.
            //If the walls line up, shift the snap offset so the preview forms a corner with the wall it snaps to.

            Vector3 previewFwdWS = preview.Rotation * new Vector3(0.0f, 0.0f, 1.0f);
            // Parallel or antiparallel means the snap normal lines up with the preview's forward,
            // i.e. the walls face the same axis.
            MathUtils.DotClassification dot = MathUtils.DotClassify(ref snapNormalWS, ref previewFwdWS, 0.0001f);
            if(dot == MathUtils.DotClassification.Parallel || dot == MathUtils.DotClassification.AntiParallel)
            {//Only act if they're parallel or anti-parallel
                Vector3 previewRightWS = preview.Rotation * Vector3.right; 
                // Flips right so the sideways shift points the same way as the snap move.
                if(Vector3.Dot(previewRightWS, toOtherSnap.normalized) < 0.0f)
                {//Want rightWS to be ToSnapNormalized.  If it's not, reverse it.
                    previewRightWS = -previewRightWS;
                }

                //Goto the snapOut point - Move it inside the wall by 0.25f to compensate for the Arrow pointing outwards, then shift right by how thick it is
                toOtherSnap = toOtherSnap - (snapNormalWS * 0.25f) + (previewRightWS * 0.25f);
            }
        }


        private bool IsPositionOpen(Vector3 position, BuildablePreview preview)
        {
            // The box is centred on the preview's rotated centre, not its origin.
            Vector3 currentBuildablePosition = position + (preview.Rotation * preview.Center);
            // Shrinking to 0.75 of the extents lets pieces touch neighbours at their edges without
            // counting as blocked.
            Vector3 halfExtents = preview.Extents * 0.75f;
            Quaternion rotation = preview.Rotation;

            // Debug marker only; it does not affect the result.
            GizmoUtils.Get().DrawSphere("IsPositionOpen", currentBuildablePosition, Color.red, 0.25f, 1.0f);

            // Terrain volumes are excluded, so resting on ground does not block placement.
            Collider[] allOverlaps = Physics.OverlapBox(currentBuildablePosition, halfExtents, rotation, LayerMasks.ExceptVolumeTerrain);

            // Triggers are dropped first, then ignorable buildables; any collider left means the
            // space is blocked.
            return TrimBuildableCollisions(PhysicsUtils.TrimTriggers(allOverlaps), position, preview).Count == 0;
        }

       /// <summary>
        /// Returns true if there are any valid placement points - false if there are any that are invalid.
        /// For instance, returning true means we found a valid surface under the placement point
        /// </summary>
        private bool IsPlacementPositionValid(BuildablePreview preview)
        {
            // Descriptors without a placement point need no supporting surface.
            if(preview.SharedDescriptor.PlacementPoint == null)
            {
                return true;
            }

            Vector3 ppPositionWS = preview.Position + (preview.Rotation * preview.SharedDescriptor.PlacementPoint.Position);
            Vector3 ppNormalWS = (preview.Rotation * preview.SharedDescriptor.PlacementPoint.Normal);
            // The ray starts 0.1 units behind the point so a surface exactly at the point is still
            // hit.
            Ray ray = new Ray(ppPositionWS - (ppNormalWS * 0.1f), ppNormalWS);
            
            RaycastHit hit;
            // The reach is only BuildLocationSpherecastRadius (0.2), so the surface must lie
            // within about 0.1 past the point.
            if(!Physics.Raycast(ray, out hit, BuildLocationSpherecastRadius, LayerMasks.ExceptVolumeTerrain))
            {//Ray does not hit anything?
                return false;
            }
            //Is the ray anti-parallel to the normal of its target?
            if(MathUtils.DotClassify(ppNormalWS, hit.normal, 0.0001f) != MathUtils.DotClassification.AntiParallel)
            {
                return false;
            }

            BuildableReference buildableRef = this.BuildManager.GetBuildableReferenceFor(hit.collider.gameObject).Item1;
            // With a build-type whitelist, only buildables of listed types can support the piece;
            // terrain and other objects fail.
            if(preview.SharedDescriptor.BuildTypeWhitelist?.Count > 0)
            {
                if(buildableRef == null)
                {
                    return false;
                }

                if(!preview.SharedDescriptor.BuildTypeWhitelist.Contains(buildableRef.BuildType))
                {//This preview descriptor has a Placement Point on it.
                    //This preview descriptor has a BWL, and the hit was not a buildable, 
                    //or it has a BWL, and wasn't on the WL
                    return false;
                }
            }

            // A decor whitelist also demands a buildable, but only decoration types are checked
            // against it; other build types pass.
            if(preview.SharedDescriptor.DecorTypeWhitelist?.Count > 0)
            {
                if(buildableRef == null)
                {
                    return false;
                }
                //Get further specific if there's a decor type whitelist
                if(buildableRef.BuildType == BuildType.Decoration)
                {//It is decoration
                    if(!preview.SharedDescriptor.DecorTypeWhitelist.Contains(buildableRef.DecorType))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        bool HasMandatorySnap(BuildablePreview preview, bool foundSnap)
        {
            // Pieces without MustSnap are valid whether snapped or not.
            if(!preview.SharedDescriptor.MustSnap)
            {
                return true;
            }

            return foundSnap;
        }

        /// <summary>
        /// Trim off ignorable buildable items at the end of the queue since the most recent colliders are going to be those within the build area it's hit
        /// </summary>
        private List<Collider> TrimBuildableCollisions(List<Collider> allOverlaps, Vector3 position, BuildablePreview preview)
        {
            // Walks backward and stops at the first collider that must block, so only a trailing
            // run of ignorable buildables is removed.
            for(int i = allOverlaps.Count-1; i >= 0; i--)
            {
                Collider c = allOverlaps[i];
                
                BuildableReference reference = BuildManager.GetBuildableReferenceFor(c.gameObject).Item1;
                if(reference == null)
                {
                    // A non-buildable collider stops trimming and stays in the list, making the
                    // position blocked.
                    break;
                }

                // A null or non-matching ignore set means this buildable blocks.
                if(preview.SharedDescriptor.IgnoreCollisionsWith == null ||
                   !preview.SharedDescriptor.IgnoreCollisionsWith.Contains(reference.BuildType))
                {//We have a whitelist and this isn't one in it, so stop trimming
                    break;
                }

                // Removal from the end keeps earlier indexes valid.
                allOverlaps.RemoveAt(i);
            }

            return allOverlaps;
        }
    }
}
