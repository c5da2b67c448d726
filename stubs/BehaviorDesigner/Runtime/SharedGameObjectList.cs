// Stand-in for Behavior Designer's SharedGameObjectList: a shared list of GameObjects.
using System.Collections.Generic;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    /// <summary>
    /// A shared List&lt;GameObject&gt;.
    /// </summary>
    public class SharedGameObjectList : SharedVariable<List<GameObject>>
    {
    }
}
