using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Build
{
	/// <summary>
	/// Runtime part of a placed piece. It tracks the other placed pieces whose collider bounds
	/// touch it.
	/// </summary>
	public sealed class BuildableReference : EntityBehaviour
	{
		/// <summary>
		/// Connected buildables, used for quickly checking which buildables are overlapping this one.
		/// </summary>
		private List<BuildableReference> Connections = new List<BuildableReference>();

		/// <summary>
		/// A Queue of connections to update, as connection updates should not actively change Connections time while updating.
		/// </summary>
		private Queue<(BuildableReference buildable, bool add)> ConnectionsUpdateQueue = new Queue<(BuildableReference buildable, bool add)>();

		public BuildType BuildType { get; set; }
		public BuildSet BuildSet { get; set; }
		public DecorType DecorType { get; set; }
		public bool SpawnsOnDestruction { get; set; }

		protected override void Start()
		{
			base.Start();
			// The connection is made both ways, so each new piece also registers itself with the
			// pieces already there.
			RefreshConnections();
		}

		/// <summary>
		/// On instantiation, actively query all necessary & unnecessary connections, and store only the necessary ones.
		/// </summary>
		private void RefreshConnections()
		{
			Connections.Clear();
			ConnectionsUpdateQueue.Clear();

			Bounds? colliderBounds = gameObject.GetEntireColliderBounds();
			if (colliderBounds == null)
			{
				return;
			}

			// Really small margin with regard to checking more overlaps than actually necessary so that it actually should overlap with the minimal precision checks.
			List<Collider> overlaps = PhysicsUtils.BoxOverlapOrdered(new Bounds(colliderBounds.Value.center, colliderBounds.Value.size.Add(0.001f)), Quaternion.identity, LayerMasks.OnlyDefaultBuildableNavigation, true, true);

			foreach (Collider overlap in overlaps)
			{
				if (overlap.gameObject == gameObject)
				{
					continue;
				}

				BuildableReference buildable = overlap.gameObject.GetComponentInParent<BuildableReference>();

				if (buildable != null)
				{
					AddConnection(buildable);
					// Both sides only enqueue the change, so the connection is visible after each
					// object's next Update.
					buildable.AddConnection(this);
				}
			}

		}

		private void OnDestroy()
		{
			// This is important because this doesn't immediately disappear so must remove itself.
			foreach (BuildableReference connection in Connections)
			{
				// The connection object may already be destroyed during teardown, so it is checked
				// before being notified.
				if (connection?.gameObject != null)
				{
					connection.RemoveConnection(this);
				}
			}
		}

		private void Update()
		{
			if (ConnectionsUpdateQueue.Count == 0)
			{
				return;
			}

			// The queue is drained fully each frame in order, so an add followed by a remove of
			// the same piece leaves no connection.
			do
			{
				(BuildableReference buildable, bool add) = ConnectionsUpdateQueue.Dequeue();

				// DONT add it if it already has it.
				if (add && !HasConnection(buildable))
				{
					Connections.Add(buildable);
					continue;
				}

				// Remove it if it has it.
				if (!add && HasConnection(buildable, out int index))
				{
					// Removal swaps with the last item, so the order of connections is not kept.
					Connections.RemoveUnorderedAt(index);
				}
			}
			while (ConnectionsUpdateQueue.Count > 0);
		}

		/// <summary>
		/// Add a new connection.
		/// </summary>
		public void AddConnection(BuildableReference buildable)
		{
			if (buildable == null)
			{
				return;
			}

			ConnectionsUpdateQueue.Enqueue((buildable, true));
		}

		/// <summary>
		/// Remove an existing connection.
		/// </summary>
		public void RemoveConnection(BuildableReference buildable)
		{
			if (buildable == null)
			{
				return;
			}

			ConnectionsUpdateQueue.Enqueue((buildable, false));
		}

		/// <summary>
		/// Check is it has a connection to a specific buildable.
		/// </summary>
		public bool HasConnection(BuildableReference buildable)
		{
			return HasConnection(buildable, out _);
		}

		/// <summary>
		/// Check is it has a connection to a specific buildable.
		/// </summary>
		public bool HasConnection(BuildType buildType)
		{
			foreach (BuildableReference connection in Connections)
			{
				if (connection.BuildType == buildType)
				{
					return true;
				}
			}

			return false;
		}

		private bool HasConnection(BuildableReference buildable, out int index)
		{
			for (int i = 0; i < Connections.Count; i++)
			{
				if (Connections[i] == buildable)
				{
					index = i;
					return true;
				}
			}

			index = -1;
			return false;
		}

		/// <summary>
		/// Get the number of connections this buildable has.
		/// </summary>
		public int CountConnections()
		{
			return Connections.Count;
		}

		/// <summary>
		/// Get a copy of all of this buildable's connections.
		/// </summary>
		public List<BuildableReference> GetConnections()
		{
			return new List<BuildableReference>(Connections);
		}

		public override void OnEntityDestroyed()
		{
			base.OnEntityDestroyed();

			if (SpawnsOnDestruction)
			{
				// The spawn list comes from the shared prefab descriptor, not from this instance,
				// looked up by entity id.
				BuildableDescriptor descriptor = Systems.Build.BuildableDescriptors.GetSharedDescriptor(Entity.Id);
				if (descriptor != null)
				{
					foreach (SpawnDescriptor spawn in descriptor.SpawnsOnDestruction)
					{
						Systems.Spawns.SpawnIndividual(spawn, Systems.Random, gameObject, null, null, null, descriptor.SpawnDelayTicks, null, null, null);
					}
				}
			}

			// The event fires whether or not anything was spawned.
			Systems.Build.Events.TriggerOnBuildableDestroyed(Entity.Id, transform.position, transform.rotation, gameObject.GetEntireRenderBounds());
		}
	}
}
