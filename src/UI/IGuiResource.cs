using UnityEngine;
using IXNOREN.Abilities;
using IXNOREN.Input;
using IXNOREN.Items;

namespace IXNOREN.UI
{
    /// <summary>
    /// Defines a GUI representation of a resource.
    /// </summary>
    /// <remarks>
    /// GUI resources can be invoked, combined with other GUI resources, and swapped with other GUI resources. Examples
    /// of different types of GUI resources could be Buildables, Items, and Abilities.
    /// 
    /// These GUI resources will be attached to a GuiResourceView, which acts as an interface to the actual GUI
    /// resource.  This can be attached to an action bar, a build site, etc.
    /// </remarks>
    public interface IGuiResource
    {
        /// <summary>
        /// The type of resource that this resource represents.
        /// </summary>
        public GuiResourceType ResourceType { get; }
        
        /// <summary>
        /// The image to display in the GUI.
        /// </summary>
        public Texture2D Image { get; }

        //
        // Tooltip information.
        //

        /// <summary>
        /// The name of the resource.
        /// </summary>
        public string TooltipTitle { get; }

        /// <summary>
        /// The type of ability.
        /// </summary>
        public string TooltipSubtitle { get; }

        /// <summary>
        /// Special abilities.
        /// </summary>
        public string TooltipBody { get; }

        /// <summary>
        /// Flavor text.
        /// </summary>
        public string TooltipFlavor { get; }

        //
        // interface implementation
        //

        /// <summary>
        /// Event handler for the resource being invoked.
        /// </summary>
        /// <param name="invocation">How was it invoked?  Primary or alternate.</param>
        public void OnInvoke(ResourceInvocation invocation);

        /// <summary>
        /// Event handler for the resource being removed.
        /// </summary>
        public void OnRemove();

        /// <summary>
        /// Can this resource be combined with another resource?
        /// </summary>
        /// <param name="target">The other resource to combine this one with.</param>
        public bool CanCombineWith(IGuiResource target);

        /// <summary>
        /// Combine this resource with another resource.
        /// </summary>
        /// <param name="target">The other resource to combine this one with.</param>
        public bool CombineWith(IGuiResource target);

        /// <summary>
        /// Determines if the current resource can be swapped with the incoming resource.
        /// </summary>
        /// <param name="target">The resource to perform the swap with.</param>
        public bool CanSwapWith(IGuiResource target);

        /// <summary>
        /// Swap this resource with another resource.
        /// </summary>
        /// <param name="target">The resource to perform the swap with.</param>
        public bool SwapWith(IGuiResource target);

        /// <summary>
        /// Returns the unique resource ID.
        /// </summary>
        public string GetResourceId();

        /// <summary>
        /// Should the background of the resource be tinted?
        /// </summary>
        bool ShouldTintBackground();
    }
}
