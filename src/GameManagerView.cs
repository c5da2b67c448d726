/*
 * Mirrors GameManager readiness and pause state into inspector fields, and holds inputs for
 * spawning entities and items and for destroying an item stack. Once the systems are ready, it
 * subscribes to player spawns, caches all entity and item ids, and points TargetInventory at the
 * spawned player's inventory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN
{
	public sealed class GameManagerView : IXNORENBehaviour
	{
		public bool Ready;
		public bool Paused;

		private bool RegisteredForEvents;

		public string EntityId;
		public bool SpawnNearPlayer = true;
		private List<string> EntityIds = new();
		public Vector3 EntityPosition;

		private List<string> ItemIds = new();
		public int Count = 1;
		public string ItemId;
		public Items.Inventory TargetInventory;
		public Items.Item TargetItem;

		private void OnDestroy()
		{
			Systems.Entities.Events.PlayerSpawnedEvent -= OnPlayerSpawned;
		}

		private void FixedUpdate()
		{
			// Registration happens once, on the first fixed step after the systems are ready;
			// OnDestroy removes the handler again.
			if (!RegisteredForEvents && Systems.Ready)
			{
				Systems.Entities.Events.PlayerSpawnedEvent += OnPlayerSpawned;
				RegisteredForEvents = true;

				EntityIds = Systems.Entities.EntityDictionary.GetAllIds();
				ItemIds = Systems.Items.ItemDictionary.GetAllIds();
			}
			Ready = Systems.Ready;
			Paused = Systems.Paused;
		}

		private void OnPlayerSpawned(Entities.Entity entity, string sceneId)
		{
			TargetInventory = entity.GetComponent<IXNOREN.Items.Inventory>();
		}

		private void SpawnEntity()
		{
			var position = EntityPosition;
			if (SpawnNearPlayer)
			{
				var player = Systems.PlayerData.PlayerGo;
				var forwardXnz = player.transform.forward.xnz();
				// Places the entity 10 units along the vector that xnz() returns from the player's
				// forward, then 5 units up.
				position = player.transform.position + forwardXnz * 10 + new Vector3(0, 5, 0);
			}
			Systems.Entities.SpawnEntity(EntityId, position, Quaternion.identity, new Vector3(1, 1, 1));
		}

		private void SpawnItem()
		{
			for (var i = 0; i < Count; i++)
			{
				// Without a target inventory, each spawned item gets Guid.Empty as its owner.
				Systems.Items.SpawnItem(ItemId, TargetInventory?.EntityGuid ?? Guid.Empty, Scene);
			}
		}

		private void DestroyItem()
		{
			if (TargetItem == null)
			{
				return;
			}
			GameManager.Instance.Items.DestroyItemStack(TargetItem);
			TargetItem = null;
		}
	}
}
