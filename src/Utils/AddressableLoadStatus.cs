/*
 * Addressable load progress: not started, in progress, complete or failed.
 */
using UnityEngine;

namespace IXNOREN.Utils
{
    public enum AddressableLoadStatus
    {
        NotStarted,
        InProgress,
        Complete,
        Failed
    }
}
