/*
 * Lets GUI pieces reach each other through one shared object instead of direct references. A
 * button, view or resource calls a Trigger method, and every handler subscribed to the matching
 * event runs at once, on the caller's thread, in the order the handlers were added. Because the
 * events are field-like, only this class can raise them, so the Trigger methods are the only way
 * in. Apart from its subscriber lists, the class keeps no state.
 */
using System;
using IXNOREN.Build;

namespace IXNOREN.UI
{
    /// <summary>
    /// GUI event hub: buttons, views and resources report here. Each Trigger method invokes its
    /// event synchronously and does nothing when there are no subscribers.
    /// </summary>
    public sealed class GuiEvents
    {
        #region Button Controllers
        /// <summary>
        /// buttonId is the controller's ButtonId, so listeners can tell the buttons apart.
        /// </summary>
        public delegate void OnGuiButtonControllerClicked(ButtonController button, string buttonId);
        public event OnGuiButtonControllerClicked GuiButtonControllerClickedEvent;
        public void TriggerGuiButtonControllerClickedEvent(ButtonController button)
        {
            // ButtonId is read only when someone is subscribed, because ?. skips the whole call,
            // arguments included. With no handlers, a null button passes silently; with any
            // handler, it throws NullReferenceException before the first handler runs.
            GuiButtonControllerClickedEvent?.Invoke(button, button.ButtonId);
        }

        public delegate void OnGuiButtonControllerHovered(ButtonController button, string buttonId);
        public event OnGuiButtonControllerHovered GuiButtonControllerHoveredEvent;
        public void TriggerGuiButtonControllerHoveredEvent(ButtonController button)
        {
            // Hover and click are separate events, so a listener that needs both must subscribe to
            // both. The same null-button rule as for click applies.
            GuiButtonControllerHoveredEvent?.Invoke(button, button.ButtonId);
        }
        #endregion Button Controllers

        #region Icon Buttons
        public delegate void OnGuiIconButtonInvoked(GuiIconButton trigger, ResourceInvocation invocation);
        public event OnGuiIconButtonInvoked GuiIconButtonInvokedEvent;
        /// <summary>
        /// If a handler throws, the exception goes back to the caller of this method and the
        /// handlers added after it do not run for this trigger. This holds for every Trigger method
        /// here.
        /// </summary>
        public void TriggerGuiIconButtonInvokedEvent(GuiIconButton trigger, ResourceInvocation invocation)
        {
            GuiIconButtonInvokedEvent?.Invoke(trigger, invocation);
        }

        public delegate void OnGuiIconButtonHoverStart(GuiIconButton button);
        public event OnGuiIconButtonHoverStart GuiIconButtonHoverStartEvent;
        public void TriggerGuiIconButtonHoverStartEvent(GuiIconButton button)
        {
            GuiIconButtonHoverStartEvent?.Invoke(button);
        }

        public delegate void OnGuiIconButtonHoverEnd(GuiIconButton button);
        public event OnGuiIconButtonHoverEnd GuiIconButtonHoverEndEvent;
        public void TriggerGuiIconButtonHoverEndEvent(GuiIconButton button)
        {
            GuiIconButtonHoverEndEvent?.Invoke(button);
        }
        #endregion Icon Buttons

        #region Views and Resources
        public delegate void OnViewResourceModified(GuiView view);
        public event OnViewResourceModified ViewResourceModifiedEvent;
        public void TriggerViewResourceModifiedEvent(GuiView view)
        {
            ViewResourceModifiedEvent?.Invoke(view);
        }

        /// <summary>
        /// Every view holding the resource lets go of it.
        /// </summary>
        public delegate void OnGuiResourceRemoval(IGuiResource resource);
        public event OnGuiResourceRemoval GuiResourceRemovalEvent;
        public void TriggerGuiResourceRemovalEvent(IGuiResource resource)
        {
            // A handler that unsubscribes while being invoked does not stop the rest of this
            // invocation, because ?.Invoke runs the delegate list as it was when read. The change
            // takes effect on the next trigger.
            GuiResourceRemovalEvent?.Invoke(resource);
        }

        public delegate void OnGuiResourceUpdated(IGuiResource resource);
        public event OnGuiResourceUpdated GuiResourceUpdatedEvent;
        public void TriggerGuiResourceUpdatedEvent(IGuiResource resource)
        {
            GuiResourceUpdatedEvent?.Invoke(resource);
        }
        #endregion Views and Resources

        #region Resource Invocation
        public delegate void OnAbilityResourceInvoked(AbilityGuiResource trigger, string abilityId);
        public event OnAbilityResourceInvoked AbilityResourceInvokedEvent;
        public void TriggerAbilityResourceInvokedEvent(AbilityGuiResource trigger, string abilityId)
        {
            AbilityResourceInvokedEvent?.Invoke(trigger, abilityId);
        }

        public delegate void OnBuildableResourceInvoked(BuildableGuiResource trigger, BuildSet set, string buildableId);
        public event OnBuildableResourceInvoked BuildableResourceInvokedEvent;
        /// <summary>
        /// All three arguments pass through unchecked; a null set or an empty buildableId reaches
        /// every handler as given.
        /// </summary>
        public void TriggerBuildableResourceInvokedEvent(BuildableGuiResource trigger, BuildSet set, string buildableId)
        {
            BuildableResourceInvokedEvent?.Invoke(trigger, set, buildableId);
        }

        public delegate void OnBuildSetResourceInvoked(BuildSetGuiResource trigger, BuildSet set);
        public event OnBuildSetResourceInvoked BuildSetResourceInvokedEvent;
        public void TriggerBuildSetResourceInvokedEvent(BuildSetGuiResource trigger, BuildSet set)
        {
            BuildSetResourceInvokedEvent?.Invoke(trigger, set);
        }

        public delegate void OnItemResourceInvoked(ItemGuiResource trigger, Guid itemInstanceGuid);
        public event OnItemResourceInvoked ItemResourceInvokedEvent;
        /// <summary>
        /// Guid.Empty is not filtered out and reaches the handlers like any other value.
        /// </summary>
        public void TriggerItemResourceInvokedEvent(ItemGuiResource trigger, Guid itemInstanceGuid)
        {
            ItemResourceInvokedEvent?.Invoke(trigger, itemInstanceGuid);
        }

        /// <summary>
        /// The trigger carries the terraform mode its button stands for.
        /// </summary>
        public delegate void OnTerraformResourceInvoked(TerraformGuiResource trigger);
        public event OnTerraformResourceInvoked TerraformResourceInvokedEvent;
        public void TriggerTerraformResourceInvokedEvent(TerraformGuiResource trigger)
        {
            TerraformResourceInvokedEvent?.Invoke(trigger);
        }
        #endregion Resource Invocation

        #region Inventory
        /// <summary>
        /// Raised once the GUI is ready for each item of the player's loaded inventory that sat on
        /// the action bar, with the action bar index it held.
        /// </summary>
        public delegate void OnGuiStartingInventoryActionBarAssignment(Guid itemInstanceGuid, int actionBarIndex);
        public event OnGuiStartingInventoryActionBarAssignment GuiStartingInventoryActionBarAssignmentEvent;
        /// <summary>
        /// The index is passed on without a range check, so each handler has to bound it against
        /// its own action bar.
        /// </summary>
        public void TriggerGuiStartingInventoryActionBarAssignmentEvent(Guid itemInstanceGuid, int actionBarIndex)
        {
            GuiStartingInventoryActionBarAssignmentEvent?.Invoke(itemInstanceGuid, actionBarIndex);
        }
        #endregion Inventory
    }
}
