/*
 * Adds a node to the world navigation graph for the buildable this component sits under and links
 * it to nodes on connected buildables. Update tries each frame until navigation is ready and a
 * node id has been stored. The node goes at the transform's position plus Offset with the
 * connection limits from the public fields. OnEntityDestroyed removes it.
 */
using UnityEngine;
using IXNOREN.Entities;
using System;
using IXNOREN.Build;
using IXNOREN.World.Navigation;

namespace IXNOREN.World
{
	/// <summary>
	/// Script that drops a navigation node in a gameObject and add connections to surrounding nodes.
	/// Useful for placing navigation points near unnatural / manmade terrain features.
	/// </summary>
	public sealed class SpawnsNavigationNode : EntityBehaviour
	{
		public Guid SpawnedNode { get; private set; }
		public Vector3 Offset;
		public int TotalMaxConnections = 4;
		public float MaxYVariance = 1f;
		public bool FavorCardinalDirections = true;

		public bool ConnectToNeighboringBuildables = true;

		public float MaxDistanceToTerrainNode = 4.5f;
		public float MinDistanceToTerrainNode = 3f;
		public int MaxTerrainConnections = 4;
		public float MaxDistanceToDynamicNode;
		public float MinDistanceToDynamicNode;
		public int MaxDynamicConnections;

		private void Update ()
		{
			// Skips while navigation is not ready, once a node id is stored, or when the entity
			// reports destroyed. A missing Entity counts as not destroyed.
			if (!NavigationReady () || SpawnedNode != Guid.Empty || (Entity?.IsDestroyed ?? false)) {
				return;
			}
			SpawnNavigationNodeForBuildable ();
		}

		private void SpawnNavigationNodeForBuildable ()
		{
			BuildableReference buildable = (BuildableReference)gameObject.GetComponentInParent<BuildableReference> ();
			// Without a BuildableReference above this object nothing is stored, so the attempt
			// repeats next frame.
			if (buildable == null) {
				return;
			}

			// The transform's forward and right axes travel with the request alongside the terrain
			// and dynamic distance and count limits.
			SpawnedNode = Systems.World.Navigation.AddNode (
				transform.position + Offset,
				new Navigation.WorldGraph.WorldGraphNodeRequest {
					MaxConnections = TotalMaxConnections,
					MaxYVariance = MaxYVariance,
					FavorCardinalDirections = FavorCardinalDirections,
					Forward = transform.forward,
					Right = transform.right,
					MaxDistanceToTerrainNode = MaxDistanceToTerrainNode,
					MinDistanceToTerrainNode = MinDistanceToTerrainNode,
					MaxTerrainConnections = MaxTerrainConnections,
					MaxDistanceToDynamicNode = MaxDistanceToDynamicNode,
					MinDistanceToDynamicNode = MinDistanceToDynamicNode,
					MaxDynamicConnections = MaxDynamicConnections
				}
			);

			// Links are made from this node's side only, to neighbors found through the
			// buildable's connections.
			ConnectToNeighborBuildables (buildable);
		}

		private void ConnectToNeighborBuildables (BuildableReference buildable)
		{
			if (!ConnectToNeighboringBuildables || buildable.CountConnections () == 0) {
				return;
			}
            
			foreach (BuildableReference connected in buildable.GetConnections()) {
				HandleNeighborNavigationNode (connected);
			}
		}

		// Note: This will prioritize connecting to the neighbor's connections over tracking / keeping a list of all
		// neighbors and using it later as a basis for connections.
		private void HandleNeighborNavigationNode (BuildableReference neighbor)
		{
			// Only the neighbor's own GameObject is searched, not its children or parents.
			SpawnsNavigationNode node = neighbor.gameObject.GetComponent<SpawnsNavigationNode> ();
			if (node == null) {
				return;
			}
			Systems.World.Navigation.AddConnection (SpawnedNode, node.SpawnedNode);
		}

		public override void OnEntityDestroyed ()
		{
			// Guid.Empty means no node was added, so there is nothing to remove.
			if (SpawnedNode != Guid.Empty) {
				Systems.World.Navigation.RemoveNode (SpawnedNode);
			}
		}
	}
}
