using System;
using System.Collections.Generic;
using BehaviorDesigner.Runtime;

namespace IXNOREN.AI
{
    /// <summary>
    /// A list of strings that behaviour tree tasks share, such as the entity or item ids a task
    /// looks for.
    /// </summary>
    [Serializable]
    public sealed class SharedStringList : SharedVariable<List<string>>
    {
    }
}
