using System.Collections.Generic;
using IXNOREN.Utils;
using UnityEngine;
using IXNOREN.Database;


namespace IXNOREN.Entities
{
    /// <summary>
    /// Breaks off hit boxes of an entity step by step as its health drops.
    /// </summary>
    public class BreakableObject : EntityBehaviour, ISyncedComponent
    {
        /// <summary>
        /// A track of each hit box that needs to be destroyed for the object to fully break.
        /// </summary>
        public List<EntityHitBox> BreakableHitBoxes = new List<EntityHitBox>();

        /// <summary>
        /// For each element in BreakableHitBoxes, 1 when the entity matching it is broken.
        /// </summary>
        private SyncedListInt BrokenStatus = new SyncedListInt();

        /// <summary>
        /// Total count of hit boxes we've destroy so far.
        /// </summary>
        private int BrokenCount;

        /// <summary>
        /// The load callback is hooked at construction, before any saved value can arrive.
        /// </summary>
        private BreakableObject()
        {
            BrokenStatus.OnValueLoaded = OnBrokenStatusLoaded;
        }

        protected override void Start()
        {
            base.Start();

            if (BreakableHitBoxes.Count == 0)
            {
                return; // there are no breakable hitboxes
            }

            // Only an explicit lack of Health stops here; with no Stats at all, setup goes on.
            if (Entity.Stats?.HasStat(StatType.Health) == false)
            {
                return; // no health, no breaks!
            }

            // If I don't have a cache saved to disk, then generate an array of the appropriate size, with no broken hit boxes
            if (!BrokenStatus.WasLoaded)
            {
                BrokenStatus.Fill(0, BreakableHitBoxes.Count, false);
            }
        }

        public override void OnEntityStatModified(StatModificationDescriptor modifier, float adjustedAmount)
        {
            if (modifier.Stat != StatType.Health)
            {
                return;
            }

            (float curr, float max) = Entity.Stats.GetStatValue(StatType.Health);

            // Example: with 4 boxes and none broken, the next break is at 75% health, then 50%,
            // then 25%.
            float next = 1f - ((float)(BrokenCount + 1) / (float)BreakableHitBoxes.Count);
            // At most one box breaks per hit, even if a single hit crosses several steps.
            if ((curr / max) <= next)
            {
                // Only the box that was struck breaks; a hit elsewhere does not count toward a
                // step.
                if (GetHitBoxIndex(modifier.HitBox, out int index))
                {
                    // Stop tracking this hit box (we've hit a break point, or 'step')
                    EntityHitBox hitbox = BreakableHitBoxes[index];
                    // The entity is told before the object is destroyed, while the hitbox is still
                    // intact.
                    Entity.OnDestroyChildObject(hitbox);

                    Destroy(hitbox.gameObject); // remove it off the character altogether
                    BreakableHitBoxes[index] = null; // mark off this hit box as broken
                    BrokenStatus.SetAt(index, 1); // mark off this hit box as broken

                    BrokenCount++;
                }
            }
        }
        
        private bool GetHitBoxIndex(EntityHitBox hitbox, out int index)
        {
            index = -1;

            if (hitbox == null)
            {
                return false; // not a relevant hit, e.g., other physics colliders
            }

            // Broken slots are null, so a destroyed box never matches again.
            for (int i = 0; i < BreakableHitBoxes.Count; i++)
            {
                if (BreakableHitBoxes[i] == hitbox)
                {
                    index = i;
                    return true; // valid match was found
                }
            }

            return false; // hmmm, these hitbox didn't match anything we're tracking... weird
        }

        #region Sync Methods

        /// <summary>
        /// Load replays saved breaks; BrokenCount then decides the next health step.
        /// </summary>
        private void OnBrokenStatusLoaded()
        {
            if (BrokenStatus?.Value != null)
            {
                for (int i = 0; i < BrokenStatus.Value.Count; i++)
                {
                    if (BrokenStatus.Value[i] == 1)
                    {
                        // Assumes the saved list is no longer than BreakableHitBoxes and that no
                        // slot is already null.
                        Destroy(BreakableHitBoxes[i].gameObject); // remove it off the character altogether
                        BreakableHitBoxes[i] = null; // mark off this hit box as broken

                        BrokenCount++;
                    }
                }
            }
        }

        #endregion

        private void FindHitBoxes()
        {
            // Collects every EntityHitBox in the children in hierarchy order, which sets the
            // meaning of each BrokenStatus index.
            BreakableHitBoxes = new List<EntityHitBox>();

            EntityHitBox[] hitboxes = gameObject.GetComponentsInChildren<EntityHitBox>();
            if (hitboxes != null)
            {
                foreach (EntityHitBox box in hitboxes)
                {
                    BreakableHitBoxes.Add(box);
                }
            }
        }
    }
}
