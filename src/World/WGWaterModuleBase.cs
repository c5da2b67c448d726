/*
 * Empty abstract base that groups water modules under the module type.
 */
namespace IXNOREN.World
{
    public abstract class WGWaterModuleBase : WGModuleBase
    {
        
    }
}
