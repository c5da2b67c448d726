using UnityEngine;
using UnityEngine.InputSystem;

namespace IXNOREN.UI
{
    /// <summary>
    /// Carries a drag from the element pressed under the mouse to the element it is released on.
    /// A copy of the source follows the mouse as the proxy while the drag lasts.
    /// </summary>
    public sealed class DragDropListener
    {
        private GuiManager Gui { get; }

        private IDragonDrop Source { get; set; }

        private GameObject Proxy { get; set; }

        public DragDropListener(GuiManager gui)
        {
            Gui = gui;
            // Subscribed after GuiManager's own handler, so the elements under the mouse are
            // already refreshed when a Point action arrives here.
            GameManager.Instance.UnityPlayerInput.onActionTriggered += OnInput;
        }

        private void OnInput(InputAction.CallbackContext context)
        {
            switch (context.action.name)
            {
                case "Click":
                    // Release ends the drag; any other phase is the press that starts one.
                    if (context.canceled)
                    {
                        EndDrag();
                    }
                    else
                    {
                        BeginDrag();
                    }
                    break;

                case "Point":
                    MoveProxy();
                    break;
            }
        }

        private void BeginDrag()
        {
            // A press reports more than one phase; only the first starts a drag.
            if (Source != null)
            {
                return;
            }

            IDragonDrop source = FindDragDropUnderMouse();
            if (source == null || !source.IsReadyForDrag)
            {
                return;
            }

            Source = source;
            Source.OnDrag();
            CreateProxy();
        }

        private void EndDrag()
        {
            if (Source == null)
            {
                return;
            }

            IDragonDrop source = Source;
            IDragonDrop destination = FindDragDropUnderMouse();
            Source = null;
            DestroyProxy();

            // Released on itself, the press was a click and nothing moves.
            if (destination == source)
            {
                return;
            }

            if (IsValidDestination(source, destination))
            {
                source.OnDrop(destination);
                destination.WasDroppedOn();
                return;
            }

            // Outside any valid drop target the source's InvalidTargetAction applies.
            source.OnDrop(null);
        }

        /// <summary>
        /// A destination must accept drops and pass every one of its drop filters.
        /// </summary>
        private static bool IsValidDestination(IDragonDrop source, IDragonDrop destination)
        {
            if (destination == null || destination.DropBehavior != DropBehaviorType.Allowed)
            {
                return false;
            }

            if (destination.DropFilters != null)
            {
                foreach (IDropFilter filter in destination.DropFilters)
                {
                    if (!filter.IsValidDestination(source))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// The topmost drag-drop element under the mouse, passing over the proxy.
        /// </summary>
        private IDragonDrop FindDragDropUnderMouse()
        {
            foreach (GuiMouseInfo info in Gui.GetAllUnderMouse())
            {
                if (info.DragDrop != null && !info.DragDrop.IsDragDropProxy)
                {
                    return info.DragDrop;
                }
            }

            return null;
        }

        private void CreateProxy()
        {
            if (Source is not Component sourceComponent)
            {
                return;
            }

            // The proxy draws on the top layer when there is one, otherwise beside its source.
            Transform parent = (Gui.Layers.Get(GuiLayers.Top) as Component)?.transform ?? sourceComponent.transform.parent;
            Proxy = Object.Instantiate(sourceComponent.gameObject, parent);

            IDragonDrop proxy = Proxy.GetComponent<IDragonDrop>();
            proxy.IsDragDropProxy = true;
            proxy.OnServeAsDragDropProxy(Source);
            MoveProxy();
        }

        private void MoveProxy()
        {
            if (Proxy == null)
            {
                return;
            }

            Vector2 mouse = GameManager.Instance.Input.MousePosition;
            Proxy.transform.position = new Vector3(mouse.x, mouse.y, 0f);
        }

        private void DestroyProxy()
        {
            if (Proxy != null)
            {
                Object.Destroy(Proxy);
            }

            Proxy = null;
        }
    }
}
