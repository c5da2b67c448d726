/*
 * Converts a DateTime to UTC and returns whole seconds since the Unix epoch, fraction truncated.
 */
using System;

namespace IXNOREN.Utils {

public static class TimeUtils {

    public static long ToUnixTimestamp (DateTime dt) {
        var unitTimestamp = (long)dt.ToUniversalTime ().Subtract (new DateTime (1970, 1, 1)).TotalSeconds;
        return unitTimestamp;
    }

} }
