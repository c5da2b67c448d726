/*
 * What the hands hold: nothing, a one-hander or a two-hander.
 */
namespace IXNOREN.Animation
{
    public enum HandState
    {
        Empty,
        OneHander,
        TwoHander,
    }
}
