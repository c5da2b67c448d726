/*
 * Tracks an entity's health and stamina, each as a base value plus two synced modifiers, and
 * applies stat changes described by StatModificationDescriptor. Changes are queued through
 * EnqueueModification and are applied in ApplyStatModifier. That method fills in percent amounts,
 * sends health through damage defenses and stamina straight through, and writes the clamped result
 * into the dynamic modifier. It then raises local and global events and checks for death. A stat
 * exists only when its base is above zero at Start, and current values are always derived as base
 * plus fixed plus dynamic, clamped to between zero and base plus fixed.
 */
using Sirenix.Serialization;
using System;
using System.Collections.Generic;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Items;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
	/// <summary>
	/// Describes one change to a stat. Amount is a flat change and is negative for damage; when it
	/// is zero, one of the two percent fields is turned into Amount when the change is applied.
	/// </summary>
	public sealed class StatModificationDescriptor
	{
		public StatType Stat;
		public DamageType DamageType;
		public float Amount;
		public float AmountPercentCurrent;
		public float AmountPercentBase;
		public Guid SourceEntity;
		public Guid SourceItem;
		public Guid TargetEntity;
		public string Ability;
		public EntityHitBox HitBox;
		public Vector3 Point;
		public Vector3 Normal;
		public bool WasBlocked;

		public StatModificationDescriptor() { }
		public StatModificationDescriptor(StatType stat, float amount, Guid targetEntity)
		{
			Stat = stat;
			Amount = amount;
			TargetEntity = targetEntity;
		}
		public StatModificationDescriptor(StatType stat, float amount, Guid targetEntity, Guid sourceEntity)
		{
			Stat = stat;
			Amount = amount;
			TargetEntity = targetEntity;
			SourceEntity = sourceEntity;
		}

		/// <summary>
		/// True when any of the three amounts is above zero; a descriptor with all three at zero or
		/// below does not count as positive.
		/// </summary>
		public bool IsPositiveModification() => (Amount > 0f) || (AmountPercentBase > 0f) || (AmountPercentCurrent > 0f);

		/// <summary>
		/// Clears only the amount fields; the stat, source, target and hit data are kept.
		/// </summary>
		public void ZeroOut()
		{
			Amount = 0;
			AmountPercentBase = 0;
			AmountPercentCurrent = 0;
		}
	}
	
	public class EntityStats : EntityBehaviour, ISyncedComponent
	{
		public delegate void OnLocalEntityStatModified(StatType stat, float adjustedAmount, Guid sourceEntityId);
		public delegate void OnLocalEntityStatsLoaded();

		public event OnLocalEntityStatsLoaded LocalEntityStatsLoadedEvent;
		public event OnLocalEntityStatModified LocalEntityStatModifiedEvent;

		public float HealthBase;
		/// <summary>
		/// Holds an EntityLifeState as an int, which is read and written through LifeState.
		/// </summary>
		private SyncedInt InternalLifeState = new();
		
		/// <summary>
		/// Fixed modifiers raise or lower the maximum, while dynamic modifiers hold the amount
		/// lost, kept by Modify between minus the maximum and zero.
		/// </summary>
		private SyncedFloat HealthFixedModifier = new();
		private SyncedFloat HealthDynamicModifier = new();
		private bool HasHealthStat;
		
		public float StaminaBase;
		private SyncedFloat StaminaFixedModifier = new();
		private SyncedFloat StaminaDynamicModifier = new();
		private bool HasStaminaStat;
		
		public int DestroyDelay;

		public bool TakesFallDamage = true;

		[OdinSerialize]
		protected Dictionary<DamageType, DamageAndDefense> DamageDefense = new();

		public bool CanBeStaggered = true;
		public float StaggerThreshold = 1f;
		
		/// <summary>
		/// Time of the last negative stamina change; regeneration waits on it.
		/// </summary>
		private float LastTimeStaminaReduction;

		/// <summary>
		/// Raises the stats-loaded events once the health fixed modifier's value has been loaded.
		/// </summary>
		private EntityStats() : base()
		{
			HealthFixedModifier.OnValueLoaded += OnDatabaseStatsLoaded;
		}

		protected override void Start()
		{
			base.Start();

			// Stats with a base of zero or less are treated as absent, so HasStat rejects every
			// modification to them.
			HasHealthStat = HealthBase > 0f;
			HasStaminaStat = StaminaBase > 0f;
		}

		protected virtual void Update()
		{
			UpdateHealth();
			UpdateStamina();
		}

		private void UpdateHealth()
		{
		}

		private void UpdateStamina()
		{
			if (!HasStaminaStat)
			{
				return;
			}
			
			// Recharge 20% of max per second, starting 3 seconds after the last reduction.
			float timeSinceLastReduction = (Time.time - LastTimeStaminaReduction);
			if (StaminaCurrent < StaminaBase && (timeSinceLastReduction >= 3f))
			{
				// Example: a base of 100 at 50 frames per second gives 0.02 × 100 × 0.2 = 0.4 per
				// frame. The entity is both target and source, so the change takes the same path
				// as any other modification.
				float staminaRechargeRate = Time.deltaTime * StaminaBase * 0.2f;
				EnqueueModification(new StatModificationDescriptor(StatType.Stamina, staminaRechargeRate, EntityGuid, EntityGuid));
			}
		}

		public override void OnPlayerRespawn()
		{
			LifeState = EntityLifeState.Alive;
			// The events carry the amounts restored, as other stat changes carry theirs.
			float healthRestored = -HealthDynamicModifier.Value;
			float staminaRestored = -StaminaDynamicModifier.Value;
			// Zeroing the dynamic modifiers restores both stats to base plus fixed; the fixed
			// modifiers are left as they were.
			HealthDynamicModifier.Value = 0;
			StaminaDynamicModifier.Value = 0;
			
			Systems.Entities.Events.TriggerGlobalEntityStatModifiedEvent(EntityGuid, StatType.Health, healthRestored);
			Systems.Entities.Events.TriggerGlobalEntityStatModifiedEvent(EntityGuid, StatType.Stamina, staminaRestored);
		}
		

		/// <summary>
		/// Hands the change to the scene-level EntityStats queue rather than applying it here.
		/// </summary>
		public void EnqueueModification(StatModificationDescriptor modification)
		{
			Scene.EntityStats.EnqueueModification(modification);
		}
		
		/// <summary>
		/// Apply a modifier to the given stat. Will hit the OnEntityHealthModifiedEvent if health was the modified stat.
		/// </summary>
		public virtual void ApplyStatModifier(StatModificationDescriptor modifier)
		{
			if (!HasStat(modifier.Stat))
			{
				return;
			}

			// Must run before the stat is handled, since health and stamina handling read only
			// Amount.
			ResolveModifierAmount(modifier);

			bool shouldTriggerModificationEvents = true;
			float postDefenseModificationAmount = 0.0f;
			switch (modifier.Stat)
			{
				case StatType.Health:
					// A false result means defenses cancelled the hit or the source item was not a
					// weapon. The health event below is raised in either case, but the
					// stat-modified events are skipped.
					shouldTriggerModificationEvents = HandleHealthModification(modifier, out postDefenseModificationAmount);
					Systems.Entities.Events.TriggerEntityHealthModifiedEvent(EntityGuid, postDefenseModificationAmount, modifier);
					break;

				// Stamina changes always raise the stat-modified events, with
				// postDefenseModificationAmount left at zero.
				case StatType.Stamina:
					HandleStaminaModification(modifier);
					break;
			}
			
			if (shouldTriggerModificationEvents)
			{
				Entity.OnEntityStatModified(modifier, postDefenseModificationAmount);
				LocalEntityStatModifiedEvent?.Invoke(modifier.Stat, postDefenseModificationAmount, modifier.SourceEntity);
				Systems.Entities.Events.TriggerGlobalEntityStatModifiedEvent(EntityGuid, modifier.Stat, modifier.Amount);

				// Runs last so that the death check sees health after the change.
				EntityStatModified(modifier);
			}
		}

		private void ResolveModifierAmount(StatModificationDescriptor descriptor)
		{
			// A non-zero Amount wins over both percent fields.
			if (!descriptor.Amount.IsZero())
			{
				return;
			}
			
			var stats = GetStatValue(descriptor.Stat);
			// Percent of base takes priority over percent of current. Example: with base 100 and
			// current 40, AmountPercentBase -0.25 gives Amount -25, while AmountPercentCurrent
			// -0.25 alone would give -10. The descriptor is changed in place.
			if (!descriptor.AmountPercentBase.IsZero())
			{
				descriptor.Amount = stats.Base * descriptor.AmountPercentBase;
			}
			else if (!descriptor.AmountPercentCurrent.IsZero())
			{
				descriptor.Amount = stats.Current * descriptor.AmountPercentCurrent;
			}
		}

		protected virtual void EntityStatModified(StatModificationDescriptor modifier)
		{
			// Any health modification that leaves current health at zero or below triggers death,
			// including one that leaves an already empty health bar at zero.
			if (modifier.Stat == StatType.Health && HealthCurrent <= 0f)
			{
				Systems.Entities.TriggerEntityDeath(this.Entity, DestroyDelay);
			}
		}

		/// <summary>
		/// Returns whether or not this entity has the given stat.
		/// </summary>
		public virtual bool HasStat(StatType stat)
		{
			return stat switch
			{
				StatType.Health => HasHealthStat,
				StatType.Stamina => HasStaminaStat,
				_ => false
			};
		}

		/// <summary>
		/// Gets the current and base value pair for the given stat. If the stat doesn't exist, 0 will be used for both values.
		/// </summary>
		public virtual (float Current, float Base) GetStatValue(StatType stat)
		{
			return stat switch 
			{
				StatType.Health => (HealthCurrent, HealthBase),
				StatType.Stamina => (StaminaCurrent, StaminaBase),
				_ => WarningReturn()
			};

			(float Current, float Base) WarningReturn()
			{
				Logger.Warning($"Requested value of unknown stat type '{stat}'");
				return (0f, 0f);
			}
		}
		
		public virtual (float Current, float Base) GetPercentStatValue(StatType stat, float percent)
		{
			// Percent is clamped to 0..1, so 1.5 acts as 1 and -0.2 acts as 0. Example: current
			// 40, base 100 and percent 0.5 give (20, 50).
			float ratio = Mathf.Clamp01(percent);

			var values = GetStatValue(stat);
			// A stat with a zero base, including an unknown stat, yields (0, 0).
			if (values.Base.IsZero())
			{
				return (0f, 0f);
			}

			return (values.Current * ratio, values.Base * ratio);
		}

		/// <summary>
		/// Adds amount to the dynamic modifier and keeps the result between minus the total
		/// capacity and zero, so the stat can neither drop below zero nor go above base plus fixed.
		/// Example: with total 100 and dynamic -30, an amount of -50 gives -80 (20 left), +50 gives
		/// 0 (capped at full) and -200 gives -100.
		/// </summary>
		private void Modify(float statBase, SyncedFloat fixedModifier, SyncedFloat dynamicModifier, float amount)
		{
			float modifier = dynamicModifier.Value;

			float totalCapacity = statBase + fixedModifier.Value;
			float currentCapacity = Mathf.Clamp(totalCapacity + modifier, 0f, totalCapacity);

			modifier += amount;

			// remainingCapacity = clamp(statBase + fixed + dynamic + amount, 0, statBase + fixed).
			// The new dynamic value is the capacity lost: remainingCapacity - totalCapacity.
			if (modifier < -totalCapacity)
			{
				modifier = -totalCapacity;
			}
			else if (modifier > 0f)
			{
				modifier = 0f;
			}
			
			float remainingCapacity = Mathf.Clamp(totalCapacity + modifier, 0f, totalCapacity);
			modifier = -(totalCapacity - remainingCapacity);
			
			// The synced value is written only when the result differs from it.
			if (!modifier.FloatEquals(dynamicModifier.Value))
			{
				dynamicModifier.Value = modifier;
			}
		}
		
		/// <summary>
		/// Example: base 100 and fixed 20 with dynamic -150 clamp to 0; with dynamic 10 they clamp
		/// to 120.
		/// </summary>
		private float HealthCurrent => Mathf.Clamp(HealthBase + HealthFixedModifier.Value + HealthDynamicModifier.Value, 0f, HealthBase + HealthFixedModifier.Value);

		// Return true if any modification should take place from the optionally provided modifier parent. Return false to cancel out any modification.
		// adjusted amount will only be set in situations where damage is taken (negative amount).
		private bool HandleHealthModification(StatModificationDescriptor modifier, out float adjustedAmount)
		{
			adjustedAmount = 0f;
			// Healing and zero amounts skip defenses and stagger entirely.
			if (modifier.Amount >= 0f)
			{
				Modify(HealthBase, HealthFixedModifier, HealthDynamicModifier, modifier.Amount);
				return true;
			}
		
			var sourceEntity = Systems.Entities.GlobalEntityTracker.Get(modifier.SourceEntity);
			var sourceItem = Systems.Items.GlobalItemTracker.Get(modifier.SourceItem);
			// With no tracked source entity, only the damage type's defense applies.
			if (sourceEntity != null && sourceItem != null)
			{
				// When both the entity and the item are tracked, the weapon's damage type picks
				// the defense instead of the descriptor's.
				if (!AdjustEntityItemBasedDamage(modifier, sourceEntity, sourceItem, out adjustedAmount))
				{
					return false;
				}
			}
			else
			{
				if (!AdjustEntityBasedDamage(modifier, sourceEntity, out adjustedAmount))
				{
					return false;
				}
			}

			Modify(HealthBase, HealthFixedModifier, HealthDynamicModifier, adjustedAmount);
			
			// If we got down here we did modify the entity's stats.
			var damage = -adjustedAmount;
			// Stagger compares the damage after defenses; for example, an adjusted -7 gives 7,
			// which meets a threshold of 1.
			if (CanBeStaggered && (damage >= StaggerThreshold))
			{
				Entity.TriggerEntityAction(EntityActionType.Stagger);
			}

			return true;
		}

		private bool AdjustEntityBasedDamage(StatModificationDescriptor modifier, Entity entity, out float finalAmount)
		{
			finalAmount = modifier.Amount;
			// A damage type with no entry passes the amount through unchanged.
			if (DamageDefense.TryGetValue(modifier.DamageType, out var matchingDefense))
			{
				// Example: -20 with multiplier 0.5 and flat 3 gives -7. A flat value of 10 or
				// more cancels the hit completely.
				finalAmount = (finalAmount * matchingDefense.DamageMultiplier) + matchingDefense.FlatModifier;
			}
		
			// Returning false cancels the hit when defenses bring it to zero or above.
			return finalAmount < 0f;
		}
	
		private bool AdjustEntityItemBasedDamage(StatModificationDescriptor modifier, Entity entity, Item item, out float finalAmount)
		{
			// Any item that is not a WeaponItem cancels the hit.
			bool isWeapon = item is WeaponItem;
			finalAmount = modifier.Amount;
			if (!isWeapon)
			{
				Logger.Warning("Attempted to apply damage from non-weapon item. This is not yet supported.");
				return false;
			}

			if (DamageDefense.TryGetValue(((WeaponItem)item).DamageType, out var matchingDefense))
			{
				finalAmount = (finalAmount * matchingDefense.DamageMultiplier) + matchingDefense.FlatModifier;
			}

			return finalAmount < 0f;
		}

		/// <summary>
		/// True only for a damage type that has an entry in DamageDefense; None always gives false.
		/// </summary>
		public bool IsVulnerableTo(DamageType damageType)
		{
			if (damageType == DamageType.None)
			{
				return false;
			}

			return DamageDefense.ContainsKey(damageType);
		}

		private void HandleStaminaModification(StatModificationDescriptor modifier)
		{
			// Only reductions restart the regeneration delay, so the positive changes from
			// regeneration do not postpone it.
			if (modifier.Amount < 0f)
			{
				LastTimeStaminaReduction = Time.time;
			}

			Modify(StaminaBase, StaminaFixedModifier, StaminaDynamicModifier, modifier.Amount);
		}

		private float StaminaCurrent => Mathf.Clamp(StaminaBase + StaminaFixedModifier.Value + StaminaDynamicModifier.Value, 0f, StaminaBase + StaminaFixedModifier.Value);
		public EntityLifeState LifeState { get => (EntityLifeState)InternalLifeState.Value; set { InternalLifeState.Value = (int)value; } }
		public bool IsAlive => LifeState == EntityLifeState.Alive;

		/// <summary>
		/// Connected to the health fixed modifier's OnValueLoaded in the constructor.
		/// </summary>
		private void OnDatabaseStatsLoaded()
		{
			LocalEntityStatsLoadedEvent?.Invoke();
			Systems.Entities.Events.TriggerEntityStatsLoadedEvent(EntityGuid);
		}
	}
}
