/*
 * Lays out one button per slot of the assigned paper doll, in a single column, and shades slots
 * that are empty. Rebuild sizes the grid, lets the base build the buttons and then sets up each
 * PaperDollSlotButton. Setup gives each button its slot type, a PaperDollDropFilter and an
 * optional background shadow. GetButton finds a slot's button through that filter, and the equip
 * and unequip handlers use it to move the shadow between 0 and ShadowAmount. PaperDoll must be set
 * before Rebuild, or no buttons get set up. The item events are subscribed from Start to
 * OnDestroy.
 */
using System.Collections.Generic;
using System.Linq;
using Sirenix.Serialization;
using IXNOREN.Items;
using UnityEngine;


namespace IXNOREN.UI
{
    public sealed class PaperDollGrid : GuiIconButtonGrid
    {
        // --------------------------------------------------------------------------------------------------------------------
        // INSPECTOR

        public float ShadowAmount = -1f;

        /// <summary>
        /// OdinSerialize lets this Dictionary be serialized, which Unity's own serializer doesn't
        /// do for dictionaries.
        /// </summary>
        [OdinSerialize]
        public Dictionary<PaperDollSlotType, Texture2D> SlotBackgrounds = new Dictionary<PaperDollSlotType, Texture2D>();


        // --------------------------------------------------------------------------------------------------------------------
        // PROPERTIES

        public PaperDollBase PaperDoll { get; set; }


        // --------------------------------------------------------------------------------------------------------------------
        // EVENTS

        private void Start()
        {
            Systems.Items.Events.ItemEquippedEvent += OnItemEquipped;
            Systems.Items.Events.ItemUnequippedEvent += OnItemUnequipped;
        }

        private void OnDestroy()
        {
            Systems.Items.Events.ItemEquippedEvent -= OnItemEquipped;
            Systems.Items.Events.ItemUnequippedEvent -= OnItemUnequipped;
        }


        // --------------------------------------------------------------------------------------------------------------------
        // METHODS

        public override void Rebuild()
        {
            // With no paper doll assigned, the grid is left as it was.
            if (PaperDoll == null)
            {
                return;
            }

            List<PaperDollSlotType> allSlotTypes = PaperDoll.GetAllSlotTypes();

            Columns = 1;
            // One row per slot in one column, so grid index i lines up with allSlotTypes[i].
            Rows = PaperDoll.GetAllSlotTypes().Count();
            base.Rebuild();

            for (int i = 0; i < allSlotTypes.Count; i++)
            {
                // Stops at the first button that is not a PaperDollSlotButton; it and any later
                // buttons stay unconfigured.
                PaperDollSlotButton paperDollSlotButton = At(i) as PaperDollSlotButton;
                if (paperDollSlotButton == null)
                {
                    break;
                }

                PaperDollSlotType slotType = allSlotTypes[i];
                paperDollSlotButton.PaperDoll = PaperDoll;
                paperDollSlotButton.SlotType = slotType;
                // GetButton later finds this slot's button by this filter.
                paperDollSlotButton.DropFilters.Add(new PaperDollDropFilter(slotType));

                // Slots with no background entry keep the button's own shadow settings and aren't
                // flagged dirty.
                if (SlotBackgrounds.ContainsKey(slotType))
                {
                    paperDollSlotButton.ShadowTexture = SlotBackgrounds[slotType];
                    paperDollSlotButton.ShadowAmount = ShadowAmount;
                    paperDollSlotButton.IsDirty = true;
                }
            }
        }

        public GuiIconButton GetButton(PaperDollSlotType slot)
        {
            // A linear scan that returns the first button with a matching PaperDollDropFilter.
            // Buttons whose DropFilters is null are skipped.
            for (int i = 0; i < Count; i++)
            {
                GuiIconButton button = At(i);
                if (button.DropFilters == null)
                {
                    continue;
                }

                foreach (IDropFilter filter in button.DropFilters)
                {
                    if (filter is PaperDollDropFilter paperDollDropFilter && paperDollDropFilter.SlotType == slot)
                    {
                        return button;
                    }
                }
            }

            return null;
        }

        public void OnItemEquipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            // The item events fire for every paper doll, so events for other dolls are ignored.
            if (paperDoll != PaperDoll)
            {
                return;
            }

            GuiIconButton button = GetButton(slotType);
            if (button == null)
            {
                return;
            }

            // A slot that holds an item shows no shadow.
            button.ShadowAmount = 0f;
            button.IsDirty = true;
        }


        public void OnItemUnequipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (paperDoll != PaperDoll)
            {
                return;
            }

            GuiIconButton button = GetButton(slotType);
            if (button == null)
            {
                return;
            }

            // Unlike Rebuild, this sets ShadowAmount even on slots that have no background entry.
            button.ShadowAmount = ShadowAmount;
            button.IsDirty = true;
        }

        // --------------------------------------------------------------------------------------------------------------------
    }
}
