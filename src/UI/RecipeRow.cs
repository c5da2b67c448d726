/*
 * Shows one material requirement of a recipe: its name, its icon and a "present / required" count,
 * colored by whether the requirement is met. SetItem stores the requirement and then draws the
 * count. UpdateItemCount can later be called alone to redraw the count against the stored
 * requirement.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    public sealed class RecipeRow : MonoBehaviour
    {
        // --------------------------------------------------------------------------------------------------------------------
        // INSPECTOR

        public RawImage MaterialIcon;
        public TextMeshProUGUI MaterialName;
        public TextMeshProUGUI MaterialCount;

        public Color ColorMaterialMet;
        public Color ColorMaterialMissing;

        // --------------------------------------------------------------------------------------------------------------------
        // FIELDS

        private int MaterialCountRequired;
        /// <summary>
        /// Kept so that UpdateItemCount can redraw the count without being given the requirement
        /// again.
        /// </summary>
        private int MaterialCountPresent;

        // --------------------------------------------------------------------------------------------------------------------
        // METHODS

        public void SetItem(string itemName, Texture2D itemIcon, int countRequired, int countPresent)
        {
            MaterialName.text = itemName;
            MaterialIcon.texture = itemIcon;

            MaterialCountRequired = countRequired;
            // The requirement is stored first, so this comparison uses the new required count.
            UpdateItemCount(countPresent);
        }

        public void UpdateItemCount(int countPresent)
        {
            MaterialCountPresent = countPresent;

            // For example, 3 present of 5 required shows "3 / 5" in the missing color; 5 of 5 uses
            // the met color. A requirement of 0 always counts as met.
            MaterialCount.text = string.Format("{0} / {1}", MaterialCountPresent, MaterialCountRequired);
            MaterialCount.color = MaterialCountPresent >= MaterialCountRequired ? ColorMaterialMet : ColorMaterialMissing;
        }
    }
}
