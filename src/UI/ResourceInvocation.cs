/*
 * How a GUI resource was invoked: primary or alternate.
 */
namespace IXNOREN.UI
{
    public enum ResourceInvocation
    {
        Primary,
        Alternate
    }
}
