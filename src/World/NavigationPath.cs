using UnityEngine;
using System.Collections.Generic;
using System;
using IXNOREN.Utils;
using Pathfinding;

namespace IXNOREN.World
{
	/// <summary>
	/// Record of a navigation path to a requested destination.
	/// </summary>
	public sealed class NavigationPath
	{
		#region Static Fields

		/// <summary>
		/// Layer indices are kept as listed; the raycast smoothing only tests hits against these
		/// layers.
		/// </summary>
		private static readonly LayerMask RaycastPPLayerMask = (
			LayerMasks.Only (
				new int[] { 3, 0, 7, 13 }
			).ToLayerMask ()
		);

		#endregion Static Fields

		#region Public classes

		public enum PathStatus
		{
			NotReady,
			CompleteValid,
			CompletePartial,
			CompleteInvalid
		}

		#endregion Public classes

		#region Public properties

		public PathStatus Status { get; private set; }
		public bool IsReady { get { return Status != PathStatus.NotReady; } }
		public float Length { get; private set; }
		public List<Vector3> Points { get; private set; }
		internal ABPath Internal { get; private set; }

		#endregion Public properties

		#region Private fields, methods

		private Action OnPathCompleteCallback;
		private bool ApplyRaycastPostProcessing;
		#endregion Private fields

		#region Public methods

		internal NavigationPath (
			Vector3 start,
			Vector3 end,
			Action onPathComplete,
			bool applyRaycastPostProcessing
			)
		{
			OnPathCompleteCallback = onPathComplete;
			// The path reports back through OnPathComplete, which fills Status, Points and Length
			// before the caller's callback runs.
			Internal = ABPath.Construct (start, end, OnPathComplete);
			Internal.nnConstraint.graphMask = Pathfinding.GraphMask.everything;
			ApplyRaycastPostProcessing = applyRaycastPostProcessing;
		}

		/// <summary>
		/// Maps the library's completion state onto PathStatus; anything not Complete, Partial or
		/// Error is logged and treated as invalid.
		/// </summary>
		internal void OnPathComplete (Path path)
		{
			switch (path.CompleteState) {
			case PathCompleteState.Complete:
				Status = PathStatus.CompleteValid;
				break;
			case PathCompleteState.Partial:
				Status = PathStatus.CompletePartial;
				break;
			case PathCompleteState.Error:
				Status = PathStatus.CompleteInvalid;
				break;
			case PathCompleteState.NotCalculated:
			default:
				Logger.Warning (string.Format ("Unexpected path completion state '{0}'", path.CompleteState));
				Status = PathStatus.CompleteInvalid;
				break;
			}

			// Partial paths still get smoothing and points, so callers must check Status to tell
			// them from full paths.
			if (Status == PathStatus.CompleteValid || Status == PathStatus.CompletePartial) {
				// Smoothing runs before Length and Points are read, so both describe the smoothed
				// path.
				ApplyRaycastModifier (path);
				Length = path.GetTotalLength ();
				Points = path.vectorPath;
			}

			if (OnPathCompleteCallback != null) {
				OnPathCompleteCallback.Invoke ();
			}
		}

		/// <summary>
		/// A throwaway GameObject hosts the RaycastModifier and is destroyed immediately after one
		/// Apply call.
		/// </summary>
		private void ApplyRaycastModifier (Path path)
		{
			if (!ApplyRaycastPostProcessing) {
				return;
			}
			GameObject obj = new GameObject ("PathPostProcess");
			var raycastModifier = obj.AddComponent<RaycastModifier> ();
			raycastModifier.quality = RaycastModifier.Quality.Medium;
			// Rays are cast half a unit above each path point so they do not start inside the
			// ground.
			raycastModifier.raycastOffset = new Vector3 (0f, 0.5f, 0f);
			raycastModifier.mask = RaycastPPLayerMask;
			raycastModifier.useRaycasting = true;

			raycastModifier.Apply (path);
			MonoBehaviour.DestroyImmediate (raycastModifier.gameObject);
		}

		/// <summary>
		/// Returns a unit steering direction, or zero when there is no usable path or the last
		/// point has been reached within distanceThreshold.
		/// </summary>
		public Vector3 GetDirectionToNextPoint (
			Vector3 currentPosition,
			out bool atEndOfPath,
			float distanceThreshold = 1.0f
			)
		{
			atEndOfPath = false;
			int nearestIndex;
			float nearestDistSq;
			Vector3 toNearest;

			if (!GetNearestPointOnPath (currentPosition, out nearestIndex, out nearestDistSq, out toNearest)) {
				return Vector3.zero;
			}
			
			// Squared distances are compared, so a threshold of 1.0 means within 1 unit and 2.0
			// means within 4 squared units.
			if (nearestDistSq < distanceThreshold * distanceThreshold) {
				// We are close enough to the nearest point on the path. Use the direction to the following point instead.

				// If this is the last point in the path, there is no next direction to use. Return zero and confirm we are at the end of the path.
				if (nearestIndex == Points.Count - 1) {
					atEndOfPath = true;
					return Vector3.zero;
				}

				// Otherwise, return the direction to the next point in the path.
				Vector3 nextPointDirection = (Points [nearestIndex + 1] - currentPosition);
				return nextPointDirection.normalized;
			}

			// GetNearestPointOnPath guarantees at least two points, so Points[1] exists here.
			if (nearestIndex == 0) {
				// This is the start of the path or very close to it. Use the direction to the next point in the path.
				Vector3 nextPointDirection = (Points [1] - currentPosition);
				return nextPointDirection.normalized;
			}

			if (nearestIndex == Points.Count - 1) {
                // This is the end of the path or very close to it. Use the direction to the end of the path.
                Vector3 nextPointDirection = (Points [^1] - currentPosition);
				return nextPointDirection.normalized;
			}

			// Get the segment of the path that we are closest to (between the current "target" point and the one right before it).
			Vector3 closestSegment = (Points [nearestIndex] - Points [nearestIndex - 1]);
			Vector3 nextSegment = (Points [nearestIndex + 1] - Points [nearestIndex]).normalized;
			Vector3 toNearestNormalized = toNearest.normalized;

			// Check if toNearest is pointing further in the path than the current target point.
			float currentSegmentDot = Vector3.Dot (closestSegment.normalized, toNearestNormalized);
			float nextSegmentDot = Vector3.Dot (nextSegment, toNearestNormalized);

			if (currentSegmentDot >= 0f) {
				// We are pointing further in the path. Use the direction to the nearest point on the path.
				return toNearestNormalized;
			} else {
				// We are pointing away from the path. Use the direction to the next point in the path.
				Vector3 nextPointDirection = (Points [nearestIndex + 1] - currentPosition);
				return nextPointDirection.normalized;
			}
		
		}

		/// <summary>
		/// Brute-force scan of path vertices, not of segments; returns false while Points is null
		/// or has fewer than two entries.
		/// </summary>
		public bool GetNearestPointOnPath (
			Vector3 position,
			out int nearestIndex,
			out float nearestDistanceSquared,
			out Vector3 toNearestVector
			)
		{
			nearestIndex = 0;
			toNearestVector = Vector3.zero;
			nearestDistanceSquared = float.MaxValue;

			if (Points == null || Points.Count < 2) {
				return false;
			}
			
			for (int i = 0; i < Points.Count; i++) {
				Vector3 toPoint = Points [i] - position;
				float distSq = Vector3.SqrMagnitude (toPoint);

				// Strict less-than keeps the earliest index when two points are equally near.
				if (distSq < nearestDistanceSquared) {
					nearestDistanceSquared = distSq;
					toNearestVector = toPoint;
					nearestIndex = i;
				}
			}

			return true;
		}
		#endregion Public methods
	}
}
