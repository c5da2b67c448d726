/*
 * Response to a drop outside a valid target: nothing, remove the resource, or clear the view.
 */
using UnityEngine;

namespace IXNOREN.UI
{
    public enum DragDropInvalidTargetAction
    {
        None,
        RemoveResource,
        ClearView
    }
}
