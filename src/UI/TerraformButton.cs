/*
 * Icon button tied to a terraform mode. Initialize records the mode and puts a terraform resource
 * with the given icon into the watched view, which must already be set.
 */
using IXNOREN.World.Terraform;

namespace IXNOREN.UI
{
    public sealed class TerraformButton : GuiIconButton
    {
        public TerraformMode TerraformMode { get; private set; }
        public void Initialize(TerraformMode terraformMode, UnityEngine.Texture2D icon)
        {
            TerraformMode = terraformMode;
            GuiView.SetResource(new TerraformGuiResource(terraformMode, icon));
        }
    }
}
