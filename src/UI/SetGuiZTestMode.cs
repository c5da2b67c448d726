/*
 * Once at start, gives the text a copy of its font material with the chosen GUI z-test comparison
 * set, then removes itself even if no text is assigned.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Rendering;
using IXNOREN.General.Rendering;

namespace IXNOREN.UI
{
    public sealed class SetGuiZTestMode : MonoBehaviour
    {
        public TextMeshProUGUI Text = null;
        public CompareFunction ComparisonFunction = CompareFunction.Always;

        private void Start()
        {
            Material fontMaterial = Text?.fontMaterial;
            if (fontMaterial != null)
            {
                // Working on a copy leaves other texts that share the font material unchanged.
                var mat = Instantiate(fontMaterial);
                mat.SetInt(ShaderIds.Unity_GUIZTestMode, (int)ComparisonFunction); 
                Text.fontMaterial = mat;
            }
            Destroy(this);
        }
    }
}
