/*
 * Runs a character's death visuals as small effect objects: a ragdoll and a dissolve are built and
 * set up when the behaviour starts, started when the entity dies, advanced every frame after that,
 * and polled through ReadyToDie, which reports true only once every effect that was set up has
 * reached IsDone. An effect whose Setup returns false is set to null, and every later step then
 * skips it. When DisintergateAfterRagdollStop is set and a ragdoll exists, the dissolve starts
 * from the frame loop once the ragdoll finishes, not at death. Each effect stamps its start time,
 * and the dissolve measures its shader progress from it.
 */
using UnityEngine;
using IXNOREN.General.Rendering;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{

    /// <summary>
    /// Base for one death effect on one character. CharacterDeathEffects calls Setup, then Start,
    /// then Update each frame while IsRunning holds, and subclasses set IsDone to end the effect.
    /// </summary>
    public abstract class CharacterDeathEffectBase
    {
        public CharacterEntity Character { get; private set; }
        public bool HasStarted { get; private set; }
        public bool IsDone { get; protected set; }

        /// <summary>
        /// True only after Start and before the subclass sets IsDone. Revert clears HasStarted but
        /// leaves IsDone as it is.
        /// </summary>
        public bool IsRunning => !IsDone && HasStarted;

        public float StartTime { get; private set; }

        public CharacterDeathEffectBase(CharacterEntity character)
        {
            this.Character = character;
        }

        public abstract bool Setup();
        public abstract void Update();

        /// <summary>
        /// Stamps StartTime with the game clock, and DisintegrateDeathEffect.Update measures its
        /// elapsed time from this value.
        /// </summary>
        public virtual void Start()
        {
            HasStarted = true;
            StartTime = Time.time;
        }

        public virtual void Revert()
        {
            HasStarted = false;
            StartTime = 0f;
        }
    }

    /// <summary>
    /// Empties the character's inventory in one step when started and finishes at once, so its
    /// Update has nothing to do.
    /// </summary>
    public sealed class DropInventoryDeathEffect : CharacterDeathEffectBase
    {
        public DropInventoryDeathEffect(CharacterEntity character) : base(character)
        {

        }

        public override bool Setup() => true;

        public override void Start()
        {
            // Walks every slot by index and removes the item from each slot that is not flagged
            // IsOpen.
            for(int i = 0; i < Character.Inventory.Size; i++)
            {
                Items.InventorySlot slot = Character.Inventory.At(i);
                if (slot.IsOpen) continue;

                Character.Systems.Items.RemoveFromInventory(slot.Item, false);
            }

            IsDone = true;
        }

		public override void Update()
		{
			
		}
	}

    /// <summary>
    /// Swaps the character's look to a dissolve material and drives the shader's progress value
    /// from 0 to 1 over Rate seconds.
    /// </summary>
    public sealed class DisintegrateDeathEffect : CharacterDeathEffectBase
    {
        /// <summary>
        /// Each instance keeps the material it was given, or loads the default in Setup.
        /// </summary>
        private Material DisintegrateMaterial = null;
        private ObjectMaterialOverride MaterialOverride = null;
        /// <summary>
        /// Seconds for progress to go from 0 to 1; the constructor always overwrites this default.
        /// </summary>
        private float Rate = 10f;

        public DisintegrateDeathEffect(CharacterEntity character, float rate, Material material) : base(character)
        {
            this.Rate = rate;
            DisintegrateMaterial = material;
        }

        /// <summary>
        /// When no material was passed in, the one under Resources is loaded instead. If neither
        /// exists this returns false and the owner discards the effect.
        /// </summary>
        public override bool Setup()
        {
            if (DisintegrateMaterial == null)
            {
                DisintegrateMaterial = Resources.Load("Materials/Effects/Disintegrate") as Material;
                if (DisintegrateMaterial == null)
                {
                    return false;
                }
            }

            return true;
        }

        public override void Start()
        {
            base.Start();

            // The override is created here rather than in Setup, so Update must not run before
            // Start or MaterialOverride is still null.
            MaterialOverride = new ObjectMaterialOverride(Character.gameObject, DisintegrateMaterial);
            MaterialOverride.Enable();

            Character.gameObject.DisablePhysics();
        }

        public override void Update()
        {
            // Elapsed time over Rate, clamped: with Rate 10 and 4 seconds since StartTime, t is
            // 0.4, and from 10 seconds on it stays 1.
            float t = Mathf.Clamp01((Time.time - StartTime) / Rate);
            MaterialOverride.SetFloat(ShaderIds.Progress, t);
            // Once progress reaches one, IsRunning turns false and the owner stops calling Update.
            if (MathUtils.IsOne(t))
            {
                IsDone = true;
            }
        }
    }

    /// <summary>
    /// Unity component that owns its character's ragdoll and dissolve effects and holds back the
    /// entity's removal through ReadyToDie until they finish.
    /// </summary>
    public sealed class CharacterDeathEffects : EntityBehaviour
    {
        public bool ShouldRagdoll = true;
        public float MaxRagdollWait = 10f;

        public bool ShouldDisintergate = true;
        /// <summary>
        /// Seconds the dissolve takes to reach full progress.
        /// </summary>
        public float DisintegrateRate = 10f;
        /// <summary>
        /// When set and a ragdoll was set up, the dissolve waits until the ragdoll reports IsDone.
        /// </summary>
        public bool DisintergateAfterRagdollStop = true;

        public float MaxDisintegrateWait = 10f;

        /// <summary>
        /// Set on death; until then the per-frame update does nothing.
        /// </summary>
        private bool HasDied;

        private RagdollDeathEffect RagdollDeathEffect;
        public Material DisintegrateMaterial;
        private DisintegrateDeathEffect DisintegrateDeathEffect;
        
        protected override void Start()
        {
            base.Start();

            // Both effects need a CharacterEntity. On any other entity none are created, so
            // ReadyToDie returns true right away.
            if (!(Entity is CharacterEntity character))
            {
                Logger.Warning($"Character death effects on non-character entity '{Entity.Id}'.");
                return;
            }

            // A failed Setup leaves the field null, and every later step treats that as no effect.
            if (ShouldRagdoll)
            {
                RagdollDeathEffect = new RagdollDeathEffect(character, MaxRagdollWait);
                if (!RagdollDeathEffect.Setup())
                {
                    Logger.Warning($"Failed to setup RagdollDeathEffect on entity '{Entity.name}'");
                    RagdollDeathEffect = null;
                }
            }

            if (ShouldDisintergate)
            {
                DisintegrateDeathEffect = new DisintegrateDeathEffect(character, DisintegrateRate, DisintegrateMaterial);
                if (!DisintegrateDeathEffect.Setup())
                {
                    Logger.Warning($"Failed to setup DisintegrateDeathEffect on entity '{Entity.name}'");
                    DisintegrateDeathEffect = null;
                }
            }
        }

        public override void OnEntityDeath()
        {
            base.OnEntityDeath();

            HasDied = true;
            // The null-conditional call skips an effect that was turned off or failed setup.
            RagdollDeathEffect?.Start();

            // The dissolve starts straight away unless it is set to wait for a ragdoll that is set up.
            if (!DisintergateAfterRagdollStop || RagdollDeathEffect == null)
            {
                DisintegrateDeathEffect?.Start();
            }
        }

        public override bool ReadyToDie()
        {
            // An effect that exists but is not done holds the entity back, while a null effect
            // counts as done.
            if (RagdollDeathEffect != null && !RagdollDeathEffect.IsDone)
            {
                return false;
            }

            if (DisintegrateDeathEffect != null && !DisintegrateDeathEffect.IsDone)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The ragdoll is handled first, so a dissolve it hands off to this frame is also updated
        /// in the same frame.
        /// </summary>
        private void Update()
        {
            if (!HasDied)
            {
                return;
            }

            UpdateRagdollEffect();
            UpdateDisintegrateEffect();
        }

        private void UpdateRagdollEffect()
        {
            if (RagdollDeathEffect == null)
            {
                return;
            }

            // While the ragdoll runs it is only updated, and the hand-off is checked only once it
            // has stopped running.
            if (RagdollDeathEffect.IsRunning)
            {
                RagdollDeathEffect.Update();
                return;
            }

			// The HasStarted guard makes the hand-off happen once, even though this check repeats
			// on every frame after the ragdoll finishes.
			if (RagdollDeathEffect.IsDone && DisintergateAfterRagdollStop && DisintegrateDeathEffect != null && !DisintegrateDeathEffect.HasStarted)
			{
				DisintegrateDeathEffect.Start();
			}
		}

        private void UpdateDisintegrateEffect()
        {
            if (DisintegrateDeathEffect == null)
            {
                return;
            }

            if (DisintegrateDeathEffect.IsRunning)
            {
                DisintegrateDeathEffect.Update();
            }
        }
    }
}
