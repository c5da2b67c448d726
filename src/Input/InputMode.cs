/*
 * Input modes such as game, build, menu, terraform, vehicle and dead.
 */
namespace IXNOREN.Input
{
    public enum InputMode
    {
        None,
        Game,
        Build,
        Menu,
        Terraform,
        Vehicle,
        Dead
    }
}
