using System.Collections.Generic;

namespace IXNOREN.UI
{
    /// <summary>
    /// Defines the expected functionality of an object that inherits from DragDrop.
    /// </summary>
    public interface IDragonDrop
    {
        /// <summary>
        /// Determines the way information flows between drag/drop elements during a drag/drop interaction.
        /// </summary>
        public DragBehaviorType DragBehavior { get; }

        /// <summary>
        /// Determines the way information flows between drag/drop elements during a drag/drop interaction.
        /// </summary>
        public DropBehaviorType DropBehavior { get; }

        /// <summary>
        /// Determines which drag/drop elements can interact with each other.
        /// </summary>
        public DragDropGroup DragDropGroup { get; }

        /// <summary>
        /// What should happen if this drag/drop element is dragged and released outside of a valid drop target.
        /// </summary>
        public DragDropInvalidTargetAction InvalidTargetAction { get; }

        /// <summary>
        /// A list of classes that should be used to test whether this element can be a destination for a drop.
        /// </summary>
        public List<IDropFilter> DropFilters { get; }

        /// <summary>
        /// Indicates that the element is currently used as a drag/drop proxy object.
        /// </summary>
        public bool IsDragDropProxy { get; set; }

        /// <summary>
        /// Indicates that the element is currently ready to be dragged.
        /// </summary>
        public bool IsReadyForDrag { get; }

        /// <summary>
        /// Called when the element is selected for dragging.
        /// </summary>
        public void OnDrag();

        /// <summary>
        /// Called when the element is released after being dragged, and the destination is the DragDropInterface of another element.
        /// </summary>
        /// <param name="destination">The element being dropped onto.</param>
        public void OnDrop(IDragonDrop destination);

        /// <summary>
        /// Called when the element is released after being dragged, and the destination was a valid drop target.  This is called on the element that was dropped onto.  This is mutually exclusive with
        /// OnDrop.
        /// </summary>
        public void WasDroppedOn();

        /// <summary>
        /// Called on the element that will be used as the proxy object when a drag is initiated.  The source is the element that the drag was initiated from.
        /// </summary>
        public void OnServeAsDragDropProxy(IDragonDrop source);
    }
}
