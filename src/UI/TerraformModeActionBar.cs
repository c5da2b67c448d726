/*
 * Sets up the action bar's first three grid buttons as raise, lower and flatten terraform buttons,
 * each with its icon and active tint.
 */
using IXNOREN.World.Terraform;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class TerraformModeActionBar : ActionBarController
    {
        public Texture2D RaiseIcon;
        public Color RaiseTint;
        public Texture2D LowerIcon;
        public Color LowerTint;
        public Texture2D FlattenIcon;
        public Color FlattenTint;

        protected override void Start()
        {
            base.Start();

            // Cells (0,0), (1,0) and (2,0) must hold TerraformButton components, because the
            // as-cast yields null for anything else.
            var raise = ButtonGrid.At(0, 0) as TerraformButton;
            raise.Initialize(TerraformMode.Raise, RaiseIcon);
            raise.ActiveTint = RaiseTint;

            var lower = ButtonGrid.At(1, 0) as TerraformButton;
            lower.Initialize(TerraformMode.Lower, LowerIcon);
            lower.ActiveTint = LowerTint;

            var flatten = ButtonGrid.At(2, 0) as TerraformButton;
            flatten.Initialize(TerraformMode.Flatten, FlattenIcon);
            flatten.ActiveTint = FlattenTint;
        }
    }
}
