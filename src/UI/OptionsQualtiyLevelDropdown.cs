/*
 * Binds a TMP_Dropdown on the same object to one quality-level game option, in both directions.
 * Start subscribes to option updates and shows the stored value. Later updates refresh the
 * dropdown only when their set names this Option. A user choice passes through OnDropdownValue to
 * GameOptions.Set. When CanTurnOff is false, dropdown indices are shifted by one against the enum.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace IXNOREN.UI
{
    // ----------------------------------------------------------------------------------------------------------
    // INSPECTOR


    public sealed class OptionsQualtiyLevelDropdown : MonoBehaviour
    {
        public OptionType Option;
        /// <summary>
        /// When false, dropdown index i stands for enum value i+1, so the dropdown lists no entry
        /// for enum value 0.
        /// </summary>
        public bool CanTurnOff = true;


        // ----------------------------------------------------------------------------------------------------------
        // EVENTS

        void Start()
        {
            // The handler is added here and removed in OnDestroy, so the shared event never calls
            // into a destroyed component.
            GameOptions.Events.OptionsUpdatedEvent += OnOptionsUpdated;
            UpdateDropdownValue();
        }

        void OnDestroy()
        {
            GameOptions.Events.OptionsUpdatedEvent -= OnOptionsUpdated;
        }

        void OnOptionsUpdated(HashSet<OptionType> options)
        {
            if (!options.Contains(Option))
            {
                return;
            }
            
            UpdateDropdownValue();
        }

        // ----------------------------------------------------------------------------------------------------------
        // METHODS

        public void OnDropdownValue(TMP_Dropdown dropdown)
        {
            if (CanTurnOff)
            {
                // With turning off allowed, the index is the enum value itself, for example index
                // 0 maps to 0.
                UpdateOptionValue((OptionsQualityLevel)dropdown.value);
            }
            else
            {
                // Index 0 becomes value 1, index 2 becomes value 3, and so on.
                UpdateOptionValue((OptionsQualityLevel)(dropdown.value + 1)); 
            }
            
        }
        
        void UpdateOptionValue(OptionsQualityLevel qualityLevel)
        {
            GameOptions.Set(Option, qualityLevel);
        }

        void UpdateDropdownValue()
        {
            // Without a TMP_Dropdown on this object, the refresh does nothing.
            TMP_Dropdown dropdown = GetComponent<TMP_Dropdown>();
            if (dropdown == null)
            {
                return;
            }
            
            var value = (int) GameOptions.GetEnumValue(Option);
            if (!CanTurnOff)
            {
                // Reverses the +1 shift, so a stored value of 3 selects index 2.
                value--;
            }
            // This call doesn't raise onValueChanged, so a refresh from the option can't come back
            // as a new user choice.
            dropdown.SetValueWithoutNotify(value);
        }
    }
}
