// Stand-in for Behavior Designer's SharedVector3: a shared Vector3.
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A shared Vector3.
    /// </summary>
    public class SharedVector3 : SharedVariable<Vector3>
    {
    }
}
