/*
 * Drives a bar's text labels and shader progress value from a current and a maximum stat. Start
 * resolves the RawImage, gives it its own copy of the material, then calls the virtual Initialize
 * hook. Set updates the labels and calls the virtual UpdateMaterial, which subclasses override.
 */
using IXNOREN.General.Rendering;
using IXNOREN.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    public class CombatInfoBar : IXNORENBehaviour
    {
        public TextMeshProUGUI CurrentText;
        public TextMeshProUGUI MaxText;
        public RawImage Image;

        protected Material Material;
        
        private void Start()
        {
            Image = (Image == null) ? GetComponent<RawImage>() : Image;
            if (Image != null)
            {
                // Copying the material stops bars that share a material from overwriting each
                // other's progress value.
                Material = Instantiate(Image.material);
                Image.material = Material;
            }
            else
            {
                Logger.Error("CombatInfoBar missing RawImage");
                Destroy(this);
            }
            
            Initialize();
        }

        protected virtual void Initialize()
        {
            
        }

        public void Set((float current, float max) stat)
            => Set(stat.current, stat.max);

        public void Set(float currValue, float baseValue)
        {
            if (CurrentText != null)
                CurrentText.text = $"{currValue:0.##}";

            if (MaxText != null)
                MaxText.text = $"{baseValue:0.##}";

            if (Material != null)
                UpdateMaterial(currValue, baseValue);
        }

        protected virtual void UpdateMaterial(float currValue, float baseValue)
        {
            // At 30 of 40 the progress is 0.75; values above the maximum clamp to 1, and a zero
            // maximum gives 0.
            float progress = baseValue.IsZero() ? 0.0f : Mathf.Clamp01(currValue / baseValue);
            Material.SetFloat(ShaderIds.Progress, progress);
        }
    }
}
