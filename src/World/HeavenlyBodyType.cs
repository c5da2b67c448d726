/*
 * Heavenly body kinds: sun or moon.
 */
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public enum HeavenlyBodyType
    {
        None,
        Sun,
        Moon
    }
}
