/*
 * Gaussian kernel presets of 3x3, 5x5 and 7x7, or Custom.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.Utils
{
    public enum GaussianKernelType
    {
        Custom,
        Standard3x3,
        Standard5x5,
        Standard7x7,
    }
}
