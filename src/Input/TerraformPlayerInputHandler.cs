/*
 * Reuses GamePlayerInputHandler unchanged and only reports InputMode.Terraform as its FactoryId.
 */
namespace IXNOREN.Input
{
    public class TerraformPlayerInputHandler : GamePlayerInputHandler
    {
        public override object FactoryId => InputMode.Terraform;

        public TerraformPlayerInputHandler(PlayerController controller) : base(controller)
        {
        }

        protected TerraformPlayerInputHandler() : base()
        {
        }
    }
}
