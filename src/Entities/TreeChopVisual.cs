/*
 * Shows a tree skirt that reflects the side the tree was cut from. The first chop or slash hit
 * taken while the full skirt is visible picks one of four side skirts, from where the hit landed
 * and where the attacker stood. That choice goes into a synced int and swaps the visible object,
 * and later hits leave it unchanged. Start reapplies the stored choice.
 */
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Database;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class TreeChopVisual : EntityBehaviour, ISyncedComponent
    {
        /// <summary>
        /// These values are stored in the synced int; any other value shows the full skirt.
        /// </summary>
        private enum SkirtState
        {
            FullSkirtVisible = 0,
            PositiveXSkirtVisible = 1,
            NegativeXSkirtVisible = 2,
            PositiveZSkirtVisible = 3,
            NegativeZSkirtVisible = 4,
        }

        private SyncedInt CurrentState = new SyncedInt();

        public GameObject SkirtFull;
        public GameObject SkirtPositiveX;
        public GameObject SkirtNegativeX;
        public GameObject SkirtPositiveZ;
        public GameObject SkirtNegativeZ;

        private SkirtState CurrentStateType => (SkirtState)CurrentState.Value;

        protected override void Start()
        {
            base.Start();
            UpdateSkirtState();
        }

        public override void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {
            base.OnEntityStatModified(modifier, adjustedAmount);
            // Only the first qualifying hit picks a side.
            if (CurrentStateType != SkirtState.FullSkirtVisible)
            {
                return;
            }
            // Any damage type other than Chop or Slash returns here.
            switch (modifier.DamageType)
            {
                default:
                    return;
                case DamageType.Chop:
                case DamageType.Slash:
                    // Do Nothing
                    break;
            }

            Entity source = Systems.Entities.GetEntity(modifier.SourceEntity);
            if (source == null)
            {
                return;
            }

            // All vectors are flattened with xnz and normalised; the hit-point and attacker
            // directions are combined by summing.
            Vector3 xAxis = transform.right.xnz().normalized;
            Vector3 zAxis = transform.forward.xnz().normalized;
            Vector3 toPoint = (modifier.Point - transform.position).xnz().normalized;
            Vector3 toSource = (source.transform.position - transform.position).xnz().normalized;
            Vector3 toCombined = (toPoint + toSource).normalized;

            float xDot = Vector3.Dot(xAxis, toCombined);
            float zDot = Vector3.Dot(zAxis, toCombined);
            float xDotAbs = Mathf.Abs(xDot);
            float zDotAbs = Mathf.Abs(zDot);

            // The axis with the larger absolute dot wins, and ties go to z. A negative dot shows
            // the positive-side skirt: a hit from the tree's -x side gives xDot near -1 and
            // PositiveXSkirtVisible.
            if (xDotAbs > zDotAbs)
            {
                if (xDot < 0)
                {
                    SetSkirtState(SkirtState.PositiveXSkirtVisible);
                }
                else
                {
                    SetSkirtState(SkirtState.NegativeXSkirtVisible);
                }
            }
            else
            {
                if (zDot < 0)
                {
                    SetSkirtState(SkirtState.PositiveZSkirtVisible);
                }
                else
                {
                    SetSkirtState(SkirtState.NegativeZSkirtVisible);
                }
            }
        }

        private void SetSkirtState(SkirtState state)
        {
            CurrentState.Set((int)state);
            UpdateSkirtState();
        }

        /// <summary>
        /// All five objects must be assigned; all are hidden, then exactly one is shown.
        /// </summary>
        private void UpdateSkirtState()
        {
            SkirtFull.SetActive(false);
            SkirtPositiveX.SetActive(false);
            SkirtNegativeX.SetActive(false);
            SkirtPositiveZ.SetActive(false);
            SkirtNegativeZ.SetActive(false);

            switch ((SkirtState)CurrentState.Value)
            {
                case SkirtState.PositiveXSkirtVisible:
                    SkirtPositiveX.SetActive(true);
                    break;
                case SkirtState.NegativeXSkirtVisible:
                    SkirtNegativeX.SetActive(true);
                    break;
                case SkirtState.PositiveZSkirtVisible:
                    SkirtPositiveZ.SetActive(true);
                    break;
                case SkirtState.NegativeZSkirtVisible:
                    SkirtNegativeZ.SetActive(true);
                    break;
                case SkirtState.FullSkirtVisible:
                default:
                    SkirtFull.SetActive(true);
                    break;
            }
        }
    }
}
