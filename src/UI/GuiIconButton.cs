/*
 * Renders one icon button through its own copy of an icon-button material and routes pointer
 * input, tooltips and drag-and-drop for the resource held by a watched GuiView. Changes to state,
 * hover, lock or the view's resource only set IsDirty. FixedUpdate then recomputes the icon, tints
 * and textures and writes them all to the material in one pass. Clicks are raised as a
 * button-invoked event and forwarded to the resource. Drops dispatch on DragBehavior to share,
 * transfer or group-based variants, all of which pass through UpdateWatcher, where the
 * destination's DropBehavior and this button's InvalidTargetAction decide what happens to both
 * views.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.UI;
using IXNOREN.General.Rendering;
using IXNOREN.Input;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    public class GuiIconButton : UIInputHandlerBase, IGuiElement, IDragonDrop, IGuiWatcher
    {
        [OdinSerializeAttribute]
        public List<IDropFilter> DropFilters { get; set; } = new();

        private const string GuiIconButtonMaterial = "Materials/UI/IconButton";
        /// <summary>
        /// Set only through SetWatchedView and may be null until then.
        /// </summary>
        public GuiView GuiView { get; private set; }
        public GuiIconButtonState ButtonState { get; set; }
        /// <summary>
        /// Last state seen by FixedUpdate. A difference from ButtonState marks the button dirty, so
        /// assigning ButtonState from outside is enough to refresh the border.
        /// </summary>
        private GuiIconButtonState PrevButtonState { get; set; }

        public Color BackgroundTint = new(1.0f, 1.0f, 1.0f, 1.0f);
        public Color BorderTint = new(1.0f, 1.0f, 1.0f, 1.0f);

        /// <summary>
        /// Added to each RGB channel of BorderTint while Hovered or Selected. With the defaults, a
        /// 0.5 grey border becomes 0.6 when hovered and 0.75 when selected.
        /// </summary>
        public float HoverBorderTintModifier = 0.1f;
        public float SelectedBorderTintModifier = 0.25f;

        /// <summary>
        /// ActiveTint, HoverTint and ClickTint pair with the image of the same name in
        /// UpdateMainImage.
        /// </summary>
        public Color ActiveTint = Color.white;
        public Color InactiveTint = Color.white;
        public Color HoverTint = Color.white;
        public Color ClickTint = Color.white;

        /// <summary>
        /// Refresh flag consumed by FixedUpdate. The material is rewritten only while it is true,
        /// so anything that changes what is drawn must set it.
        /// </summary>
        public bool IsDirty = true;

        /// <summary>
        /// Working values recomputed on each dirty FixedUpdate and written to the material by
        /// UpdateMaterial.
        /// </summary>
        private Texture2D IconImage;
        private RawImage RawMainImage;
        private Color IconTint;

        public Texture2D BackgroundImage;
        public Color CurrentBackgroundTint;

        public Texture2D BorderImage;
        public Texture2D ShadowTexture;
        public float ShadowAmount;
        private Color CurrentBorderTint;

        public Texture2D ActiveImage;
        public Texture2D HoverImage;
        public Texture2D ClickImage;

        /// <summary>
        /// Set on pointer down when unlocked, and cleared on click or alt click. While it is true,
        /// UpdateMainImage prefers ClickImage.
        /// </summary>
        public bool IsDown;
        public bool HasTooltip;
        public bool HasCooldown;
        /// <summary>
        /// Changed only through SetIsLocked. It blocks OnInvoke, OnAltInvoke and the pressed state,
        /// and is sent to the shader as 1 or 0.
        /// </summary>
        private bool IsLocked;

        public Material MaterialInstance;

        [OdinSerializeAttribute]
        public DragBehaviorType DragBehavior { get; set; }
        [OdinSerializeAttribute]
        public DropBehaviorType DropBehavior { get; set; }
        [OdinSerializeAttribute]
        public DragDropGroup DragDropGroup { get; set; }
        [OdinSerializeAttribute]
        public DragDropInvalidTargetAction InvalidTargetAction { get; set; }

        public bool IsDragDropProxy { get; set; }

        /// <summary>
        /// Drag needs a view holding a resource, since the drop paths pass or combine
        /// GuiView.Resource.
        /// </summary>
        public bool IsReadyForDrag => GuiView?.Resource != null;


        protected override void Start()
        {
            base.Start();
            // Both handlers are removed in OnDestroy. OnViewResourceModified filters by view,
            // while OnGuiIconButtonInvoked marks this button dirty on any invocation event.
            GuiManager.Instance.Events.GuiIconButtonInvokedEvent += OnGuiIconButtonInvoked;
            GuiManager.Instance.Events.ViewResourceModifiedEvent += OnViewResourceModified;
            UpdateFromView();
            SetNullToNothing();

            // This is what we actually display
            RawMainImage = gameObject.GetComponent<RawImage>();
            if (RawMainImage == null)
            {
                RawMainImage = gameObject.AddComponent<RawImage>();
            }

            // Instantiate gives each button its own material copy, so the per-button SetTexture
            // and SetColor calls in UpdateMaterial do not change other buttons that use the same
            // asset.
            MaterialInstance = Instantiate(Resources.Load<Material>(GuiIconButtonMaterial));
            RawMainImage.material = MaterialInstance;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (GuiManager.Instance == null)
            {
                // We've been destroyed before the GuiManager, so we're already in a sound state here
                return;
            }
            GuiManager.Instance.Events.GuiIconButtonInvokedEvent -= OnGuiIconButtonInvoked;
            GuiManager.Instance.Events.ViewResourceModifiedEvent -= OnViewResourceModified;
        }

        public virtual void FixedUpdate()
        {
            // ButtonState has no setter hook, so state changes are detected here by comparing it
            // with the last seen value.
            if (PrevButtonState != ButtonState)
            {
                PrevButtonState = ButtonState;
                IsDirty = true;
            }

            // Images and tints are computed first, texture fields are normalized next, and only
            // then is everything written to the material.
            if (IsDirty)
            {
                UpdateMainImage();
                UpdateBackgroundTint();
                UpdateBorderTint();
                SetNullToNothing();
                UpdateMaterial();
                IsDirty = false;
            }
        }

        public void Update()
        {
        }

        /// <summary>
        /// Picks the icon and tint by priority: pressed, then hovered, then active. A missing or
        /// Nothing hover or click image falls back to ActiveImage, but the tint of the chosen state
        /// is kept. For example, a hovered button with no HoverImage shows ActiveImage tinted with
        /// HoverTint.
        /// </summary>
        protected virtual void UpdateMainImage()
        {
            IconImage = ActiveImage;
            IconTint = ActiveTint;
            if (IsDown)
            {
                IconImage = ClickImage;
                IconTint = ClickTint;
            }
            else if (IsHovered)
            {
                IconImage = HoverImage;
                IconTint = HoverTint;
            }

            if (IconImage == null || IconImage == TextureUtils.Nothing)
            {
                IconImage = ActiveImage;
            }
        }

        /// <summary>
        /// Starts from BackgroundTint each time, so the brightening never accumulates. A resource
        /// asking for it adds 0.25 to each RGB channel: 0.5 grey becomes 0.75, and white goes above
        /// 1.0.
        /// </summary>
        protected virtual void UpdateBackgroundTint()
        {
            CurrentBackgroundTint = BackgroundTint;
            if (GuiView?.Resource?.ShouldTintBackground() == true)
            {
                CurrentBackgroundTint.r += 0.25f;
                CurrentBackgroundTint.g += 0.25f;
                CurrentBackgroundTint.b += 0.25f;
            }
        }

        /// <summary>
        /// Rebuilt from BorderTint on every call, keyed on ButtonState. Idle and any other state
        /// use BorderTint unchanged.
        /// </summary>
        private void UpdateBorderTint()
        {
            CurrentBorderTint = BorderTint;
            switch (ButtonState)
            {
                case GuiIconButtonState.Hovered:
                    CurrentBorderTint.r += HoverBorderTintModifier;
                    CurrentBorderTint.g += HoverBorderTintModifier;
                    CurrentBorderTint.b += HoverBorderTintModifier;
                    break;
                case GuiIconButtonState.Selected:
                    CurrentBorderTint.r += SelectedBorderTintModifier;
                    CurrentBorderTint.g += SelectedBorderTintModifier;
                    CurrentBorderTint.b += SelectedBorderTintModifier;
                    break;
            }
        }

        /// <summary>
        /// Runs on each refresh as well as in Start, because these public fields can be reassigned
        /// at any time, for example by OnServeAsDragDropProxy or UpdateFromView.
        /// </summary>
        private void SetNullToNothing()
        {
            TextureUtils.SetNullToNothing(ref BackgroundImage);
            TextureUtils.SetNullToNothing(ref BorderImage);
            TextureUtils.SetNullToNothing(ref ShadowTexture);
            TextureUtils.SetNullToNothing(ref ActiveImage);
            TextureUtils.SetNullToNothing(ref HoverImage);
            TextureUtils.SetNullToNothing(ref ClickImage);
        }

        /// <summary>
        /// Writes each texture, tint and value the shader reads from the computed fields. IsLocked
        /// is sent as a float, 1 when locked.
        /// </summary>
        private void UpdateMaterial()
        {
            MaterialInstance.SetTexture(ShaderIds.IconTexture, IconImage);
            MaterialInstance.SetTexture(ShaderIds.BorderTexture, BorderImage);
            MaterialInstance.SetTexture(ShaderIds.BackgroundTexture, BackgroundImage);
            MaterialInstance.SetTexture(ShaderIds.ShadowTexture, ShadowTexture);

            MaterialInstance.SetColor(ShaderIds.IconTint, IconTint);
            MaterialInstance.SetColor(ShaderIds.BorderTint, CurrentBorderTint);
            MaterialInstance.SetColor(ShaderIds.BackgroundTint, CurrentBackgroundTint);
            MaterialInstance.SetFloat(ShaderIds.ShadowAmount, ShadowAmount);
            MaterialInstance.SetFloat(ShaderIds.CooldownPercent, 0.0f);
            MaterialInstance.SetFloat(ShaderIds.IsLocked, IsLocked ? 1.0f : 0.0f);
        }

        /// <summary>
        /// Ignores repeated values, so locking an already locked button does not force a material
        /// rewrite.
        /// </summary>
        public void SetIsLocked(bool lockedFlag)
        {
            if (IsLocked == lockedFlag)
            {
                return;
            }
            IsLocked = lockedFlag;
            IsDirty = true;
        }

        /// <summary>
        /// Opens the tooltip screen again on every move while hovered, so OnTooltip repositions and
        /// refills it each time.
        /// </summary>
        protected override void OnMouseMove(InputAction.CallbackContext context)
        {
            base.OnMouseMove(context);
            if (!IsHovered || !HasTooltip)
            {
                return;
            }

            var tooltip = (TooltipScreen)Systems.Gui.Screens.Open("Tooltips");
            if (tooltip != null)
            {
                OnTooltip(tooltip);
            }
        }

        /// <summary>
        /// Clears the pressed state before invoking. OnInvoke returns early when locked, so a
        /// locked click still releases IsDown.
        /// </summary>
        protected override void OnPointerClick(InputAction.CallbackContext context)
        {
            base.OnPointerClick(context);
            IsDown = false;
            OnInvoke();
        }

        protected override void OnPointerAltClick(InputAction.CallbackContext context)
        {
            base.OnPointerAltClick(context);
            IsDown = false;
            OnAltInvoke();
        }

        /// <summary>
        /// Raises the GUI event first, then lets the resource act. With no view or resource only
        /// the event is raised. OnAltInvoke below does the same with ResourceInvocation.Alternate.
        /// </summary>
        public void OnInvoke()
        {
            if (IsLocked)
            {
                return;
            }
            Systems.Gui.Events.TriggerGuiIconButtonInvokedEvent(this, ResourceInvocation.Primary);
            GuiView?.Resource?.OnInvoke(ResourceInvocation.Primary);
        }

        public void OnAltInvoke()
        {
            if (IsLocked)
            {
                return;
            }
            Systems.Gui.Events.TriggerGuiIconButtonInvokedEvent(this, ResourceInvocation.Alternate);
            GuiView?.Resource?.OnInvoke(ResourceInvocation.Alternate);
        }

        /// <summary>
        /// Base handling runs even when locked; only the pressed state is refused.
        /// </summary>
        protected override void OnPointerDown(InputAction.CallbackContext context)
        {
            base.OnPointerDown(context);
            if (IsLocked)
            {
                return;
            }
            IsDown = true;
            IconImage = ClickImage ?? ActiveImage;
        }

        protected override void OnPointerEnter(InputAction.CallbackContext context)
        {
            base.OnPointerEnter(context);
            // Only Idle becomes Hovered, so a Selected button keeps its state and raises no
            // hover-start event.
            if (ButtonState == GuiIconButtonState.Idle)
            {
                ButtonState = GuiIconButtonState.Hovered;
                GuiManager.Instance.Events.TriggerGuiIconButtonHoverStartEvent(this);
            }
        }

        protected override void OnPointerExit(InputAction.CallbackContext context)
        {
            base.OnPointerExit(context);
            // Resets IconImage directly; the material only changes on the next dirty FixedUpdate.
            IconImage = ActiveImage;
            if (ButtonState == GuiIconButtonState.Hovered)
            {
                ButtonState = GuiIconButtonState.Idle;
                GuiManager.Instance.Events.TriggerGuiIconButtonHoverEndEvent(this);

            }

            // Uses the same HasTooltip condition that OnMouseMove uses to open the screen.
            if (HasTooltip)
            {
                Systems.Gui.Screens.Close("Tooltips");
            }
        }

        /// <summary>
        /// Hides the tooltip when there is nothing to show. The focal rect takes its size from the
        /// RectTransform and its x and y from the world position shifted by half that size.
        /// Position (100, 50) with size 40 by 20 gives x 80 and y 60.
        /// </summary>
        protected void OnTooltip(TooltipScreen tooltip)
        {
            IGuiResource resource = GuiView?.Resource;
            if (resource == null || !HasTooltip)
            {
                tooltip.gameObject.SetActive(false);
                return;
            }
            
            var rectTransform = gameObject.GetComponent<RectTransform>();
            var rect = rectTransform.rect;
            rect.x = rectTransform.position.x - rectTransform.rect.width / 2.0f;
            rect.y = rectTransform.position.y + rectTransform.rect.height / 2.0f;
            tooltip.SetFocalBounds(rect);
            tooltip.SetTitle(resource.TooltipTitle);
            tooltip.SetSubtitle(resource.TooltipSubtitle);
            tooltip.SetBody(resource.TooltipBody);
            tooltip.SetFlavor(resource.TooltipFlavor);
        }

        public virtual void OnDrag()
        {
        }

        /// <summary>
        /// Requires a view. Any DragBehavior outside these four cases leaves both source and
        /// destination untouched.
        /// </summary>
        public virtual void OnDrop(IDragonDrop destination)
        {
            if (GuiView == null)
            {
                return;
            }

            switch (DragBehavior)
            {
                case DragBehaviorType.Share:
                    OnDragShare(destination);
                    break;
                case DragBehaviorType.Transfer:
                    OnDragTransfer(destination);
                    break;
                case DragBehaviorType.TransferInGroupShareOutOfGroup:
                    OnDragTransferInGroupShareOutOfGroup(destination);
                    break;
                case DragBehaviorType.TransferInGroup:
                    OnDragTransferInGroup(destination);
                    break;
            }
        }

        public virtual void WasDroppedOn()
        {
        }

        /// <summary>
        /// Gives the resource to an accepting destination without clearing the source. Otherwise
        /// InvalidTargetAction applies through UpdateWatcher.
        /// </summary>
        protected void OnDragShare(IDragonDrop destination)
        {
            UpdateWatcher(destination);
        }

        /// <summary>
        /// Onto an occupied watcher, the drag tries combine first, then swap; if neither is allowed
        /// it does nothing and the source keeps its resource. Onto an empty target that accepts drops,
        /// the resource moves and the source view is cleared; otherwise InvalidTargetAction decides.
        /// </summary>
        protected void OnDragTransfer(IDragonDrop destination)
        {
            if (destination is IGuiWatcher watcher)
            {
                IGuiResource oldResource = watcher.GuiView?.Resource;
                if (oldResource != null)
                {
                    if (GuiView.Resource.CanCombineWith(oldResource))
                    {
                        GuiView.Resource.CombineWith(watcher.GuiView.Resource);
                        return;
                    }
                    if (GuiView.Resource.CanSwapWith(oldResource))
                    {
                        GuiView.Resource.SwapWith(watcher.GuiView.Resource);
                        return;
                    }
                    return;
                }
            }

            // The source is cleared only when the destination is a watcher that allows drops.
            // Otherwise the invalid-target branch of UpdateWatcher decides what the source keeps.
            bool accepted = destination is IGuiWatcher && destination.DropBehavior == DropBehaviorType.Allowed;
            UpdateWatcher(destination);
            if (accepted)
            {
                GuiView.Clear(true);
            }
        }

        /// <summary>
        /// Transfers when both ends share a DragDropGroup and shares otherwise, including when the
        /// destination is null.
        /// </summary>
        protected void OnDragTransferInGroupShareOutOfGroup(IDragonDrop destination)
        {
            if (destination != null && DragDropGroup == destination.DragDropGroup)
            {
                OnDragTransfer(destination);
                return;
            }

            OnDragShare(destination);
        }

        /// <summary>
        /// Hands the resource only to a same-group destination, but clears the source view in every
        /// case. A drop outside the group therefore leaves both this button and the destination
        /// without it.
        /// </summary>
        protected void OnDragTransferInGroup(IDragonDrop destination)
        {
            if (destination != null && DragDropGroup == destination.DragDropGroup)
            {
                UpdateWatcher(destination);
            }

            GuiView.Clear(true);
        }

        /// <summary>
        /// Central hand-off. An accepting watcher receives this button's resource, and the caller
        /// decides whether to clear the source. For null, non-watcher or refusing targets:
        /// RemoveResource calls OnRemove while the resource is still reachable and then clears the
        /// view; ClearView only clears it; None keeps it.
        /// </summary>
        protected void UpdateWatcher(IDragonDrop destination)
        {
            var watcher = destination as IGuiWatcher;
            bool canDrop = watcher != null && destination.DropBehavior == DropBehaviorType.Allowed;
            if (canDrop)
            {
                watcher.GuiView?.SetResource(GuiView.Resource);
                return;
            }

            switch (InvalidTargetAction)
            {
                case DragDropInvalidTargetAction.RemoveResource:
                    GuiView.Resource.OnRemove();
                    GuiView.Clear(true);
                    break;
                case DragDropInvalidTargetAction.ClearView:
                    GuiView.Clear(true);
                    break;
                case DragDropInvalidTargetAction.None:
                default:
                    break;
            }
        }

        /// <summary>
        /// Turns this button into a drag ghost of source. It empties its accepted input modes,
        /// copies the icon, shows it at 0.75 alpha and makes the background and border fully
        /// transparent. The cast throws if source is not a GuiIconButton.
        /// </summary>
        public void OnServeAsDragDropProxy(IDragonDrop source)
        {
            AcceptedInputModes.Clear();

            var proxySource = (GuiIconButton)source;
            ActiveImage = proxySource.ActiveImage;
            ActiveTint.a = 0.75f;
            BackgroundTint.a = 0.0f;
            BorderTint.a = 0.0f;

            IsDirty = true;
        }

        /// <summary>
        /// Replaces the watched view and refreshes the icon from it. A null view is stored but
        /// leaves the current icon in place.
        /// </summary>
        public void SetWatchedView(GuiView view)
        {
            GuiView = view;
            UpdateFromView();
        }

        /// <summary>
        /// Ignores notifications for other views, since every subscribed button receives every
        /// ViewResourceModifiedEvent.
        /// </summary>
        public virtual void OnViewResourceModified(GuiView view)
        {
            if (view != GuiView)
            {
                return;
            }
            UpdateFromView();
        }

        private void UpdateFromView()
        {
            if (GuiView == null)
            {
                return;
            }

            // An empty view maps to TextureUtils.Nothing rather than null.
            ActiveImage = GuiView.Resource?.Image ?? TextureUtils.Nothing;
            IsDirty = true;
        }

        /// <summary>
        /// Any button's invocation marks this one dirty, whatever the trigger or invocation kind.
        /// </summary>
        private void OnGuiIconButtonInvoked(GuiIconButton trigger, ResourceInvocation invocation)
        {
            IsDirty = true;
        }
    }
}
