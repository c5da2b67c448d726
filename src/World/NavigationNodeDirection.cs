/*
 * Eight neighbor directions for navigation nodes: the four sides first, then the four diagonals.
 */
using UnityEngine;
using IXNOREN.Utils;

namespace IXNOREN.World
{
    public enum NavigationNodeDirection
    {
        Lower,
        Right,
        Upper,
        Left,
        LowerRight,
        UpperRight,
        UpperLeft,
        LowerLeft
    }
}
