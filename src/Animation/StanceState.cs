/*
 * Character stances: default, one-handed, two-handed or swimming.
 */
namespace IXNOREN.Animation
{
    public enum StanceState
    {
        Default,
        OneHanded,
        TwoHanded,
        Swimming
    }
}
