/*
 * A GuiView is a named UI slot that holds one IGuiResource. It saves each change as a database
 * command and raises ViewResourceModifiedEvent so other views can react. The resource classes
 * below implement IGuiResource. ItemGuiResource wraps an item instance and turns item events into
 * update or removal events. GuiResourceFactory rebuilds a resource from a stored type and id when
 * a view loads. Views whose id starts with "GameModeActionBarButton" remember the descriptor id of
 * the last item they held. When that item is removed they switch to another item of the same kind
 * from another view, or take one later when such an item appears. Event handlers are added in
 * constructors and removed in finalizers.
 */
using System;
using System.Collections.Generic;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Build;
using IXNOREN.Database;
using IXNOREN.Database.Models;
using IXNOREN.Entities;
using IXNOREN.Items;
using IXNOREN.World.Terraform;

namespace IXNOREN.UI
{
    public class GuiView
    {
        [OdinSerialize] public string ViewId { get; private set; }
        
        public IGuiResource Resource { get; private set; }
        
        /// <summary>
        /// True only for ids starting with "GameModeActionBarButton". It enables the previous-item
        /// memory and the subscription to ViewResourceModifiedEvent.
        /// </summary>
        public bool RecordPreviousResource { get; private set; }
        
        /// <summary>
        /// An item descriptor id, not an instance guid, so any item of the same kind can refill the
        /// view. It is only ever set on recording views.
        /// </summary>
        public string PreviousResource { get; private set; }
        
        /// <summary>
        /// If this set is empty, SetResource accepts no non-null resource.
        /// </summary>
        [OdinSerialize] public HashSet<GuiResourceType> AllowedResourceTypes { get; private set; } = new HashSet<GuiResourceType>();
        
        /// <summary>
        /// The handlers added here are removed only in the finalizer.
        /// </summary>
        public GuiView(string viewId, params GuiResourceType[] allowedResourceTypes)
        {
            // subscribe to events
            GuiManager.Instance.Events.GuiResourceRemovalEvent += OnGuiResourceRemoval;
            GuiManager.Instance.Events.GuiResourceUpdatedEvent += OnGuiResourceUpdated;
            
            ViewId = viewId;
            // ViewId must be non-null, because StartsWith on a null string throws.
            RecordPreviousResource = ViewId.StartsWith("GameModeActionBarButton");
            if (RecordPreviousResource)
            {
                GuiManager.Instance.Events.ViewResourceModifiedEvent += OnViewResourceModified;
            }
            
            // Passing null explicitly for the params array leaves the set empty. Duplicate types
            // collapse in the HashSet.
            if (allowedResourceTypes != null)
            {
                foreach (GuiResourceType resourceType in allowedResourceTypes)
                {
                    AllowedResourceTypes.Add(resourceType);
                }
            }
        }

        /// <summary>
        /// Runs only when the garbage collector finalizes the view. It removes
        /// ViewResourceModifiedEvent only if the constructor added it.
        /// </summary>
        ~GuiView()
        {
            // unsubscribe from events
            GuiManager.Instance.Events.GuiResourceRemovalEvent -= OnGuiResourceRemoval;
            GuiManager.Instance.Events.GuiResourceUpdatedEvent -= OnGuiResourceUpdated;
            if (RecordPreviousResource)
            {
                GuiManager.Instance.Events.ViewResourceModifiedEvent -= OnViewResourceModified;
            }
        }

        /// <summary>
        /// Equality here is by reference: the same object is ignored, but a newly built resource
        /// with the same id is applied and saved again. Null passes the type check and empties the
        /// view. Unlike Clear, this keeps PreviousResource and stores the default resource type.
        /// Resource is assigned before the previous id is recorded and the command is built, so
        /// both the database row and the event listeners see the new state. A disallowed type
        /// returns without any change or event.
        /// </summary>
        public void SetResource(IGuiResource resource)
        {
            // skip if the same resource is being set
            if (resource == Resource) return;

            // verify that the resource is allowed in this view
            if (resource != null && !AllowedResourceTypes.Contains(resource.ResourceType)) return;

            // update current resource
            Resource = resource;
            
            // record previous resource
            RecordLastResource(Resource);
            
            // record change to database
            GameManager.Instance.Database.CommandPool.EnqueueCommand(
                new UpdateGuiViewCommand(
                    ViewId,
                    Resource?.GetResourceId(),
                    PreviousResource,
                    Resource?.ResourceType ?? default(GuiResourceType)));
            
            // announce change to other views
            GuiManager.Instance.Events.TriggerViewResourceModifiedEvent(this);
        }

        /// <summary>
        /// Passing true forgets the remembered item so the view will not refill itself. Removal
        /// handling passes false, which keeps the memory for OnViewResourceModified. The stored row
        /// gets a null id and the Unknown type.
        /// </summary>
        public void Clear(bool removedByUser)
        {
            // clear current resource
            Resource = null;
            
            // if removed by user, reset memory of previous resource
            if (removedByUser) PreviousResource = null;
            
            // record change to database
            GameManager.Instance.Database.CommandPool.EnqueueCommand(
                new UpdateGuiViewCommand(
                    ViewId,
                    null,
                    PreviousResource,
                    GuiResourceType.Unknown));
            
            // announce change to other views
            GuiManager.Instance.Events.TriggerViewResourceModifiedEvent(this);
        }

        /// <summary>
        /// Matching is by id string, not by reference. Item ids are instance guids, so only the
        /// same item instance matches. Abilities all share an empty id and terraform resources a
        /// null id, so each of those compares equal to any other of its kind.
        /// </summary>
        private void OnGuiResourceRemoval(IGuiResource resource)
        {
            // exit conditions
            if (resource == null || Resource == null) return;

            // resource being removed is the same as this view's
            if (String.Equals(Resource.GetResourceId(), resource.GetResourceId()))
            {
                // clear view or check for alternatives
                if (!RecordPreviousResource)
                {
                    // Non-recording views simply empty themselves.
                    Clear(false);
                }
                else
                {
                    // Recording views first look for a replacement of the same item kind.
                    ClearOrCheckForResourceAlternatives();
                }
            }
        }

        /// <summary>
        /// Anything other than a GetGuiViewCommand, a missing record or an empty stored id leaves
        /// the view unchanged. The rebuilt resource goes through SetResource, so it is checked
        /// against AllowedResourceTypes, saved again and announced.
        /// </summary>
        public void OnLoad(DatabaseCommandBase command)
        {
            // verify
            GetGuiViewCommand result = command as GetGuiViewCommand;
            // The fully qualified name is needed because GuiView here would mean this class.
            IXNOREN.Database.Models.GuiView record = result?.GetResults();
            if (String.IsNullOrEmpty(record?.gui_resource_id)) return;
            
            // set
            SetResource(GuiResourceFactory.Build(record.GuiResourceType, record.gui_resource_id));
        }

        /// <summary>
        /// The match is by reference. The view re-announces itself so other views and listeners can
        /// redraw its resource.
        /// </summary>
        private void OnGuiResourceUpdated(IGuiResource resource)
        {
            // resource being updated is the same as this view's
            if (resource == Resource) GuiManager.Instance.Events.TriggerViewResourceModifiedEvent(this);
        }

        /// <summary>
        /// Only item resources are remembered; other resource types leave PreviousResource as it
        /// was. A stack of some item stores that item's descriptor Id, not its instance guid, so a
        /// later stack of the same item matches.
        /// </summary>
        private void RecordLastResource(IGuiResource resource)
        {
            // exit conditions
            if (!RecordPreviousResource || resource == null) return;

            // for item resources, track the item datafile id
            if (resource is ItemGuiResource itemResource)
            {
                PreviousResource = itemResource.Item.Descriptor.Id;
            }
        }

        /// <summary>
        /// Searches the views for an item resource with the same descriptor id but a different
        /// instance guid. This view's own resource still has the old instance guid, so the search
        /// excludes it. If a match is found, this view takes that same resource object, so two
        /// views then share one instance. Otherwise Clear(false) empties the view and keeps the
        /// memory.
        /// </summary>
        private void ClearOrCheckForResourceAlternatives()
        {
            IGuiResource oldResource = Resource;
            
            // check to see if this view's item resource exists in another view
            if (oldResource is ItemGuiResource itemResource
                && GuiManager.Instance.Views.GetViewResource(v => 
                    v.Resource is ItemGuiResource r
                    && itemResource.Item.InstanceGuid != r.Item.InstanceGuid
                    && String.Equals(itemResource.Item.Descriptor.Id, r.Item.Descriptor.Id), 
                    out IGuiResource newResource))
            {
                SetResource(newResource);
            }
            else
            {
                Clear(false);
            }
        }

        /// <summary>
        /// Only an empty recording view with a remembered id reacts. It ignores its own
        /// announcements. For example, suppose PreviousResource holds an item's descriptor id and
        /// another view sets a resource for a different stack of that item. This view then calls
        /// SetResource with the same object. That call announces again, so other empty views with
        /// the same memory fill too. The chain ends because each filled view now has a non-null
        /// Resource.
        /// </summary>
        private void OnViewResourceModified(GuiView view)
        {
            // exit conditions
            if (view == this || !RecordPreviousResource || Resource != null || view.Resource == null) return;
            
            // compare IDs
            if (view.Resource is ItemGuiResource itemResource && String.Equals(itemResource.Item.Descriptor.Id, PreviousResource))
            {
                SetResource(itemResource);
            }
        }
    }

    /// <summary>
    /// Holds only an ability id. Its tooltip and image are fixed placeholders, and it never
    /// combines or swaps. Invoking it with any invocation kind raises the ability event.
    /// </summary>
    public sealed class AbilityGuiResource : IGuiResource
    {
        public GuiResourceType ResourceType => GuiResourceType.Ability;
        
        public Texture2D Image { get; private set; }
        
        public string TooltipTitle { get; private set; }
        
        public string TooltipSubtitle { get; private set; }
        
        public string TooltipBody { get; private set; }
        
        public string TooltipFlavor { get; private set; }
        
        private string AbilityId { get; }

        public AbilityGuiResource(string abilityId)
        {
            AbilityId = abilityId;
            TooltipTitle = "UNKNOWN";
            TooltipSubtitle = "Ability";
            TooltipBody = "UNKNOWN";
            Image = Utils.TextureUtils.Nothing;
        }
        
        public void OnInvoke(ResourceInvocation invocation)
        {
            GuiManager.Instance.Events.TriggerAbilityResourceInvokedEvent(this, AbilityId);
        }

        public void OnRemove()
        {
            // no action required
        }

        public bool CanCombineWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool CombineWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool CanSwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool SwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public string GetResourceId()
        {
            // The id is always empty, and OnLoad skips empty ids, so a stored ability view is not
            // rebuilt on load.
            return String.Empty;
        }

        public bool ShouldTintBackground()
        {
            // no action required
            return false;
        }
    }

    public sealed class BuildableGuiResource : IGuiResource
    {
        /// <summary>
        /// Static, so all buildable resources share it. It holds the id last invoked with Primary,
        /// and ShouldTintBackground uses it to highlight that buildable in every view.
        /// </summary>
        private static string CurrentBuildableId;
        
        public GuiResourceType ResourceType => GuiResourceType.Buildable;
        
        public Texture2D Image { get; private set; }
        
        public string TooltipTitle { get; private set; }
        
        public string TooltipSubtitle { get; private set; }
        
        public string TooltipBody { get; private set; }
        
        public string TooltipFlavor { get; private set; }
        
        public string BuildableId { get; private set; }
        
        public BuildSet Set { get; private set; }

        public BuildableGuiResource(BuildSet set, string buildableId)
        {
            Initialize(set, buildableId);
        }

        /// <summary>
        /// Parses the "set:buildable" form that GetResourceId produces. Text without a colon throws
        /// IndexOutOfRangeException, and an unknown set name throws from Enum.Parse. Anything after
        /// a second colon is dropped.
        /// </summary>
        public BuildableGuiResource(string resourceId)
        {
            string[] split = resourceId.Split(':');
            BuildSet set = (BuildSet)Enum.Parse(typeof(BuildSet), split[0]);
            Initialize(set, split[1]);
        }

        /// <summary>
        /// Both constructors end here, so a resource built from a stored id gets the same metadata
        /// as one built directly.
        /// </summary>
        private void Initialize(BuildSet set, string buildableId)
        {
            // set props
            Set = set;
            BuildableId = buildableId;

            // try to find descriptor
            BuildableDescriptor descriptor = GameManager.Instance.Build.BuildableDescriptors.GetSharedDescriptor(buildableId);
            
            // derive metadata from descriptor
            TooltipTitle = descriptor?.Name ?? "ERROR";
            TooltipSubtitle = $"{Set}";
            TooltipBody = descriptor?.Description ?? "ERROR";
            Image = descriptor?.Icon ?? Utils.TextureUtils.Missing;
        }

        public void OnInvoke(ResourceInvocation invocation)
        {
            // Only primary invocations with a nonempty id act. The shared current id is updated
            // after the event has been raised.
            if (invocation == ResourceInvocation.Primary && !String.IsNullOrEmpty(BuildableId))
            {
                GuiManager.Instance.Events.TriggerBuildableResourceInvokedEvent(this, Set, BuildableId);
                CurrentBuildableId = BuildableId;
            }
        }

        public void OnRemove()
        {
            // no action required
        }

        public bool CanCombineWith(IGuiResource target)
        {
            return false;
        }

        public bool CombineWith(IGuiResource target)
        {
            return false;
        }

        public bool CanSwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool SwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public string GetResourceId()
        {
            // This is the inverse of the string constructor, so a stored view rebuilds the same
            // set and buildable.
            return $"{Set}:{BuildableId}";
        }

        public bool ShouldTintBackground()
        {
            // Only BuildableId is compared, so the same id under two sets tints in both.
            return String.Equals(BuildableId, CurrentBuildableId);
        }
    }

    /// <summary>
    /// Invoking with Primary raises the build-set event. No tooltip text is set, and the image is
    /// the Nothing texture.
    /// </summary>
    public sealed class BuildSetGuiResource : IGuiResource
    {
        public GuiResourceType ResourceType => GuiResourceType.BuildSet;
        
        public Texture2D Image { get; private set; }
        
        public string TooltipTitle { get; private set; }
        
        public string TooltipSubtitle { get; private set; }
        
        public string TooltipBody { get; private set; }
        
        public string TooltipFlavor { get; private set; }
        
        private BuildSet BuildSet { get; }

        public BuildSetGuiResource(BuildSet set)
        {
            BuildSet = set;
            Image = Utils.TextureUtils.Nothing;
        }

        /// <summary>
        /// The set name round-trips with GetResourceId through the enum name. Enum.Parse is
        /// case-sensitive here and throws on an unknown name.
        /// </summary>
        public BuildSetGuiResource(string set) : this((BuildSet)Enum.Parse(typeof(BuildSet), set))
        {
            // relay
        }

        public void OnInvoke(ResourceInvocation invocation)
        {
            if (invocation == ResourceInvocation.Primary)
            {
                GuiManager.Instance.Events.TriggerBuildSetResourceInvokedEvent(this, BuildSet);
            }
        }

        public void OnRemove()
        {
            // no action required
        }

        public bool CanCombineWith(IGuiResource target)
        {
            return false;
        }

        public bool CombineWith(IGuiResource target)
        {
            return false;
        }

        public bool CanSwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool SwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public string GetResourceId()
        {
            return BuildSet.ToString();
        }

        public bool ShouldTintBackground()
        {
            return false;
        }
    }

    public static class GuiResourceFactory
    {
        /// <summary>
        /// Maps a stored type to the matching string constructor. Terraform has no case, so like
        /// Unknown it yields null.
        /// </summary>
        public static IGuiResource Build(GuiResourceType resourceType, string resourceId)
        {
            switch (resourceType)
            {
                case GuiResourceType.Ability:
                    return new AbilityGuiResource(resourceId);
                    
                case GuiResourceType.Buildable:
                    return new BuildableGuiResource(resourceId);
                    
                case GuiResourceType.BuildSet:
                    return new BuildSetGuiResource(resourceId);
                    
                case GuiResourceType.Item:
                    return new ItemGuiResource(resourceId);
                    
                case GuiResourceType.Unknown:
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Wraps an item instance that is looked up by guid at construction. Populate copies the
    /// tooltip fields and icon once. Item events for the same instance become GUI update or removal
    /// events.
    /// </summary>
    public sealed class ItemGuiResource : IGuiResource
    {
        public GuiResourceType ResourceType => GuiResourceType.Item;
        
        public Texture2D Image { get; private set; }
        
        public string TooltipTitle { get; private set; }
        
        public string TooltipSubtitle { get; private set; }
        
        public string TooltipBody { get; private set; }
        
        public string TooltipFlavor { get; private set; }
        
        public Guid ItemInstanceGuid { get; }
        
        public Item Item { get; }

        public ItemGuiResource(Guid itemInstanceGuid)
        {
            // set props
            ItemInstanceGuid = itemInstanceGuid;
            // The lookup happens only here. If the tracker has no such item, Item stays null,
            // placeholders are shown and the item is never looked up again.
            Item = GameManager.Instance.Items.GlobalItemTracker.Get(ItemInstanceGuid);
            
            // subscribe to events
            GameManager.Instance.Items.Events.ItemEquippedEvent += OnItemEquipped;
            GameManager.Instance.Items.Events.ItemUnequippedEvent += OnItemUnequipped;
            GameManager.Instance.Items.Events.ItemsLeaveInventoryEvent += OnItemsLeaveInventory;
            GameManager.Instance.Items.Events.ItemDestroyedEvent += OnItemDestroyed;
            
            // update props
            Populate();
        }

        /// <summary>
        /// Guid.Parse throws FormatException on malformed text.
        /// </summary>
        public ItemGuiResource(string itemInstanceGuid) : this(Guid.Parse(itemInstanceGuid))
        {
            // relay only
        }
        
        ~ItemGuiResource()
        {
            // unsubscribe from events
            GameManager.Instance.Items.Events.ItemEquippedEvent -= OnItemEquipped;
            GameManager.Instance.Items.Events.ItemUnequippedEvent -= OnItemUnequipped;
            GameManager.Instance.Items.Events.ItemsLeaveInventoryEvent -= OnItemsLeaveInventory;
            GameManager.Instance.Items.Events.ItemDestroyedEvent -= OnItemDestroyed;
        }

        private void Populate()
        {
            ItemDescriptor descriptor = Item?.Descriptor;
            if (descriptor != null)
            {
                TooltipTitle = descriptor.Name;
                TooltipSubtitle = $"{descriptor.Type}";
                TooltipBody = descriptor.Description;
                TooltipFlavor = descriptor.Flavor;
                Image = descriptor.Icon;   
            }
            else
            {
                TooltipTitle = "UNKNOWN";
                TooltipSubtitle = "Item";
                TooltipBody = "UNKNOWN";
               Image = Utils.TextureUtils.Nothing;
            }
        }
        
        /// <summary>
        /// Only Alternate invocations act, and they require a non-null Item. The item runs its own
        /// action before the GUI event is raised.
        /// </summary>
        public void OnInvoke(ResourceInvocation invocation)
        {
            if (invocation == ResourceInvocation.Alternate)
            {
                // item action
                Item.OnInvoke();
            
                // announce
                GuiManager.Instance.Events.TriggerItemResourceInvokedEvent(this, ItemInstanceGuid);
            }
        }

        /// <summary>
        /// The removal event goes out first, so views holding this resource's id clear or look for
        /// a replacement. After that, the item is taken out of its owner's inventory, but only if
        /// it has an owner.
        /// </summary>
        public void OnRemove()
        {
            // announce
            GuiManager.Instance.Events.TriggerGuiResourceRemovalEvent(this);
            
            // remove item from player inventory
            if (Item.EntityOwnerGuid != Guid.Empty)
            {
                GameManager.Instance.Items.RemoveFromInventory(ItemInstanceGuid, false);
            }
        }

        /// <summary>
        /// Both resources must hold live items whose descriptor ids match ignoring case, and the
        /// stack size must be above 1. For example, two items with StackSize 1 cannot combine.
        /// </summary>
        public bool CanCombineWith(IGuiResource target)
        {
            // exit conditions
            if (!(target is ItemGuiResource targetItemResource)) return false;
            if (Item == null || targetItemResource.Item == null) return false;

            // are they the same item type?
            if (!String.Equals(Item.Descriptor.Id, targetItemResource.Item.Descriptor.Id, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            
            // is it able to be stacked?
            return Item.Descriptor.StackSize > 1;
        }

        /// <summary>
        /// Only Success raises a removal for this resource; Partial returns true and leaves both
        /// resources in place. Other resources are not touched here, and any status not listed
        /// returns false.
        /// </summary>
        public bool CombineWith(IGuiResource target)
        {
            // cache other item
            Item otherItem = (target as ItemGuiResource)?.Item;
            if (otherItem == null) return false;
            
            // merge item stacks
            ItemManager.ItemMergeStatus mergeResult = GameManager.Instance.Items.MergeItemStacks(otherItem, Item);
            switch (mergeResult)
            {
                // unable to merge -- leave both alone
                case ItemManager.ItemMergeStatus.Failed:
                {
                    return false;
                }
                
                // some items remain -- ignore remainder
                case ItemManager.ItemMergeStatus.Partial:
                {
                    return true;
                }
                
                // entire item stack consumed -- destroy resource
                case ItemManager.ItemMergeStatus.Success:
                {
                    GuiManager.Instance.Events.TriggerGuiResourceRemovalEvent(this);
                    return true;
                }
            }

            // failed catch-all
            return false;
        }

        /// <summary>
        /// Swapping is offered whenever both resources hold live items; whether the swap succeeds
        /// is left to SwapItems.
        /// </summary>
        public bool CanSwapWith(IGuiResource target)
        {
            // exit conditions
            if (!(target is ItemGuiResource targetItemResource)) return false;
            if (Item == null || targetItemResource.Item == null) return false;
            
            // all good
            return true;
        }

        public bool SwapWith(IGuiResource target)
        {
            Item otherItem = (target as ItemGuiResource)?.Item;
            // A non-item target passes null as the other item.
            return GameManager.Instance.Items.SwapItems(Item, otherItem);
        }

        /// <summary>
        /// The instance guid string matches the string constructor, so a stored view rebuilds the
        /// same item. It is null when the item is missing.
        /// </summary>
        public string GetResourceId()
        {
            return Item?.InstanceGuid.ToString();
        }

        public bool ShouldTintBackground()
        {
            // Equip and unequip events raise GuiResourceUpdatedEvent, which makes the holding view
            // re-announce so this tint can be redrawn.
            return Item?.IsEquipped ?? false;
        }

        private void OnItemEquipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (item.InstanceGuid == ItemInstanceGuid)
                GuiManager.Instance.Events.TriggerGuiResourceUpdatedEvent(this);
        }

        private void OnItemUnequipped(Item item, PaperDollBase paperDoll, PaperDollSlotType slotType)
        {
            if (item.InstanceGuid == ItemInstanceGuid) 
                GuiManager.Instance.Events.TriggerGuiResourceUpdatedEvent(this);
        }

        /// <summary>
        /// Stops at the first match, so OnRemove runs at most once per event.
        /// </summary>
        private void OnItemsLeaveInventory(List<ItemEvents.ItemTransitionData> data, Guid prevOwnerInstanceId)
        {
            foreach (ItemEvents.ItemTransitionData transition in data)
            {
                if (transition.Item.InstanceGuid == ItemInstanceGuid)
                {
                    OnRemove();
                    break;
                }
            }
        }

        private void OnItemDestroyed(Item item)
        {
            if (item.InstanceGuid == ItemInstanceGuid) OnRemove();
        }
    }

    /// <summary>
    /// Carries only a terraform mode and an icon; the invocation kind is ignored. Its id is null,
    /// so a stored view of it is not rebuilt on load.
    /// </summary>
    public sealed class TerraformGuiResource : IGuiResource
    {
        public GuiResourceType ResourceType => GuiResourceType.Terraform;
        
        public TerraformMode TerraformMode { get; private set; }
        
        public Texture2D Image { get; private set; }
        
        public string TooltipTitle { get; private set; }
        
        public string TooltipSubtitle { get; private set; }
        
        public string TooltipBody { get; private set; }
        
        public string TooltipFlavor { get; private set; }

        public TerraformGuiResource(TerraformMode terraformMode, Texture2D icon)
        {
            TerraformMode = terraformMode;
            Image = icon;
        }

        public void OnInvoke(ResourceInvocation invocation)
        {
            GuiManager.Instance.Events.TriggerTerraformResourceInvokedEvent(this);
        }

        public void OnRemove()
        {
            // no action required
        }

        public bool CanCombineWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool CanSwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool CombineWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public string GetResourceId()
        {
            // no action required
            return null;
        }

        public bool SwapWith(IGuiResource target)
        {
            // no action required
            return false;
        }

        public bool ShouldTintBackground()
        {
            // If any link in the chain is null, the left side is null and the comparison is false,
            // so the background is not tinted.
            return GameManager.Instance?.Terraform?.PlayerTarget?.Mode == TerraformMode;
        }
    }
}
