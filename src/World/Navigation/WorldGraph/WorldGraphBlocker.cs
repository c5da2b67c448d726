/*
 * Tracks a GameObject's collider bounds and the graph segments those bounds overlap, and queues
 * walkability updates over those bounds. An update is queued when the object moves, rotates or
 * rescales beyond a tolerance, or when an overlapped segment has a pending flag. Pending flags
 * start from each segment's active state and are set again by the segments' activation events.
 * Each queued update also covers the bounds the object left behind.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Pathfinding;
using UnityEngine;
using IXNOREN.Utils;

#endregion

namespace IXNOREN.World.Navigation.WorldGraph
{
    public sealed class WorldGraphBlocker
    {
        #region Public

        public WorldGraph Graph { get; }
        public GameObject Blocker { get; }
        public bool IsStatic { get; }
        public Vector3 BoundsModifier { get; }

        #endregion

        #region Private

        /// <summary>
        /// Pairs each overlapped segment with a pending flag. A true flag means an update is owed.
        /// Segments already active when fetched start flagged, so the next OnUpdate queues one
        /// update; activation events set flags, and EnqueueUpdate clears them all.
        /// </summary>
        private List<(WorldGraphSegment, bool)> OccupiedSegments { get; set; } = new();

        private Vector3 LastPosition;
        private Quaternion LastRotation;
        private Vector3 LastScale;
        private Bounds CachedBounds;
        /// <summary>
        /// Bounds held before the last detected movement, so the delayed update also refreshes the
        /// area the blocker left; cleared after that refresh.
        /// </summary>
        private Bounds? PriorBounds = null;

        #endregion

        /// <summary>
        /// Bounds must be computed before FetchOccupiedSegments, which queries the graph with
        /// CachedBounds.
        /// </summary>
        public WorldGraphBlocker(WorldGraph graph, GameObject target, bool isStatic, Vector3 boundsModifier)
        {
            Graph = graph;
            Blocker = target;
            IsStatic = isStatic;
            BoundsModifier = boundsModifier;
            RefreshBounds();

            FetchOccupiedSegments();
        }
        private void RefreshBounds()
        {
            // A missing result becomes a zero-size Bounds at the origin. The extents then grow per
            // axis; for example, (1, 1, 1) with modifier (0.5, 0, 0.5) becomes (1.5, 1, 1.5).
            CachedBounds = Blocker.GetEntireColliderBounds(false).GetValueOrDefault();
            CachedBounds.extents += BoundsModifier;
        }

        public void OnUpdate()
        {
            var changed = HasTargetTransformChanged();
            var invalidated = OccupiedSegments.Any(s => s.Item2);

            if (!changed && !invalidated)
            {
                return;
            }

            EnqueueUpdate();
        }

        /// <summary>
        /// Queues one last update over the current bounds, then detaches from all segment events.
        /// </summary>
        public void OnInvalidateTarget()
        {
            EnqueueUpdate();
            UnregisterEvents();
        }

        /// <summary>
        /// Flags are cleared at once, but the graph updates run later through DelayedActions. The
        /// lambda reads CachedBounds and PriorBounds when it runs, not when it is queued.
        /// </summary>
        private void EnqueueUpdate()
        {
            for (var i = 0; i < OccupiedSegments.Count; i++)
            {
                OccupiedSegments[i] = (OccupiedSegments[i].Item1, false);
            }

            GameManager.Instance.DelayedActions.Enqueue(() =>
                                                        {
                                                            AstarPath.active.UpdateGraphs(new WorldGraphUpdateObject(CachedBounds)
                                                                                          {
                                                                                              ActionType = WorldGraphUpdateObject.UpdateAction.UpdateWalkability
                                                                                          });

                                                            if (PriorBounds.HasValue)
                                                            {
                                                                AstarPath.active.UpdateGraphs(new WorldGraphUpdateObject(PriorBounds.Value)
                                                                                              {
                                                                                                  ActionType = WorldGraphUpdateObject.UpdateAction.UpdateWalkability
                                                                                              });

                                                                PriorBounds = null;
                                                            }
                                                        },
                                                        1,
                                                        DelayedActionQueue.DelayedActionEvent.None);
        }

        /// <summary>
        /// Static blockers never report change. Position and scale use a 0.1 tolerance and rotation
        /// uses 0.01, and each component that moved stores its new value.
        /// </summary>
        private bool HasTargetTransformChanged()
        {
            if (IsStatic)
            {
                return false;
            }

            var result = false;
            if (!MathUtils.VectorEquals(LastPosition, Blocker.transform.position, 0.1f))
            {
                LastPosition = Blocker.transform.position;
                result = true;
            }

            if (!MathUtils.QuaternionEquals(LastRotation, Blocker.transform.rotation, 0.01f))
            {
                LastRotation = Blocker.transform.rotation;
                result = true;
            }

            if (!MathUtils.VectorEquals(LastScale, Blocker.transform.localScale, 0.1f))
            {
                LastScale = Blocker.transform.localScale;
                result = true;
            }

            if (!result)
            {
                return false;
            }

            // The old bounds are kept for clearing before anything is recomputed. Occupied
            // segments are fetched from the new bounds, after RefreshBounds.
            PriorBounds = CachedBounds;

            RefreshBounds();
            FetchOccupiedSegments();
            return result;
        }

        /// <summary>
        /// Unsubscribes from the previous segments first so stale ones stop setting flags. Inactive
        /// segments are included because only they can later raise an activation.
        /// </summary>
        private void FetchOccupiedSegments()
        {
            UnregisterEvents();

            var newSegments = Graph.GetSegments(CachedBounds, false);
            OccupiedSegments = new(newSegments.Count);

            foreach (var segment in newSegments)
            {
                OccupiedSegments.Add((segment, segment.Active));
            }

            foreach (var (segment, _) in OccupiedSegments)
            {
                segment.WorldGraphActivatedEvent += OnWorldGraphSegmentActivated;
            }
        }
        /// <summary>
        /// Flags only the entry for the activating segment; events from other segments change
        /// nothing.
        /// </summary>
        private void OnWorldGraphSegmentActivated(WorldGraphSegment segment)
        {
            for (var i = 0; i < OccupiedSegments.Count; i++)
            {
                if (OccupiedSegments[i].Item1 != segment)
                {
                    continue;
                }

                OccupiedSegments[i] = (segment, true);
                return;
            }
        }

        private void UnregisterEvents()
        {
            foreach (var (segment, _) in OccupiedSegments)
            {
                segment.WorldGraphActivatedEvent -= OnWorldGraphSegmentActivated;
            }
        }
    }
}
