/*
 * Binds a slider and its label to a float game option. The slider shows the option divided by
 * ValueModifier and rounded. A slider change is snapped down to StepSize, scaled back by
 * ValueModifier and clamped to 0..1 before being stored. Updates arrive through the GameOptions
 * event, which is subscribed between Start and OnDestroy.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace IXNOREN.UI
{
    // ----------------------------------------------------------------------------------------------------------
    // INSPECTOR

    public sealed class OptionsSlider : MonoBehaviour
    {
        public OptionType Option;
        public Slider Slider;
        public TMP_Text ValueLabel;

        public int StepSize = 1;
        /// <summary>
        /// Converts between slider units and stored option units; stored = slider × ValueModifier.
        /// </summary>
        public float ValueModifier = 1f;


        // ----------------------------------------------------------------------------------------------------------
        // EVENTS

        void Start()
        {
            GameOptions.Events.OptionsUpdatedEvent += OnOptionsUpdated;
            UpdateSliderValue();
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
            
            UpdateSliderValue();
        }

        // ----------------------------------------------------------------------------------------------------------

        void UpdateSliderValue()
        {
            // For example, a stored 0.75 with ValueModifier 0.01 becomes 75 on the slider.
            float roundedValue = Mathf.Round(GameOptions.GetFloatValue(Option) / ValueModifier);
            // Setting the value without notification stops OnSliderUpdated from writing the value
            // straight back.
            Slider.SetValueWithoutNotify(roundedValue);
            // The label shows the slider units, not the stored value.
            ValueLabel.text = ((int)roundedValue).ToString();
        }

        // ----------------------------------------------------------------------------------------------------------
        // METHODS

        public void OnSliderUpdated(Slider slider)
        {
            int baseValue = (int)slider.value;
            // For example, slider 47 with StepSize 5 becomes 45, and 45 × 0.01 gives 0.45. A
            // product above 1 is stored as 1.
            float value = Mathf.Clamp01((baseValue - (baseValue % StepSize)) * ValueModifier);
            GameOptions.Set(Option, value);
        }
    }
}
