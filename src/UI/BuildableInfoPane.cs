/*
 * Shows the name, icon, description and recipe rows of one buildable. A hovered buildable button
 * takes priority over the one last invoked. Hover start, hover end and invocation events from the
 * GUI set which buildable is shown. FixedUpdate recomputes the recipe rows so the player's held
 * counts stay current.
 */
using IXNOREN.Build;
using IXNOREN.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace IXNOREN.UI
{
    public sealed class BuildableInfoPane : IXNORENBehaviour
    {
        public GameObject       InfoPaneRoot;
        public RawImage         BuildableIcon;
        public TextMeshProUGUI  BuildableName;
        public TextMeshProUGUI  BuildableDescription;
        public RecipeRow        RecipeRow0;
        public RecipeRow        RecipeRow1;
        public RecipeRow        RecipeRow2;
        public RecipeRow        RecipeRow3;
        public RecipeRow        RecipeRow4;

        /// <summary>
        /// The last invoked buildable id; the pane returns to it when hovering stops.
        /// </summary>
        private string         LastInvokedBuildable;
        /// <summary>
        /// The button currently hovered, if it holds a buildable. Null when not hovering.
        /// </summary>
        private GuiIconButton  LastHoveredBuildable;


        private void Start()
        {
            Systems.Gui.Events.BuildableResourceInvokedEvent     += OnBuildableResourceInvoked;
            Systems.Gui.Events.GuiIconButtonHoverStartEvent      += OnGuiIconButtonHoverStarted;
            Systems.Gui.Events.GuiIconButtonHoverEndEvent        += OnGuiIconButtonHoverEnded;
        }

        private void OnDestroy()
        {
            Systems.Gui.Events.BuildableResourceInvokedEvent     -= OnBuildableResourceInvoked;
            Systems.Gui.Events.GuiIconButtonHoverStartEvent      -= OnGuiIconButtonHoverStarted;
            Systems.Gui.Events.GuiIconButtonHoverEndEvent        -= OnGuiIconButtonHoverEnded;
        }

        private void FixedUpdate()
        {
            // Recipe can change due to inventory changes.
            var buildableId = LastHoveredBuildable?.GuiView?.Resource is BuildableGuiResource hovered ? hovered.BuildableId : LastInvokedBuildable;
            UpdateRecipeRows( Systems.Build.BuildableDescriptors.GetSharedDescriptor(buildableId) );
        }

        private void OnBuildableResourceInvoked( BuildableGuiResource trigger, BuildSet set, string buildableId )
        {
            LastInvokedBuildable = buildableId;

            SetBuildable(buildableId);
        }

        private void OnGuiIconButtonHoverStarted( GuiIconButton button )
        {
            // Hovers over buttons whose view holds anything other than a buildable are ignored,
            // leaving the pane unchanged.
            if( button?.GuiView?.Resource is not BuildableGuiResource resource ) return;

            LastHoveredBuildable = button;

            SetBuildable(resource.BuildableId);
        }

        private void OnGuiIconButtonHoverEnded( GuiIconButton button )
        {
            // Only the end of the tracked hover reverts the pane. An end event for some other
            // button does nothing.
            if( button == LastHoveredBuildable )
            {
                LastHoveredBuildable = null;

                SetBuildable(LastInvokedBuildable);
            }
        }

        public void SetBuildable( string buildableId )
        {
            var descriptor = Systems.Build.BuildableDescriptors.GetSharedDescriptor(buildableId);

            // An unknown id, or no id, hides the whole pane instead of showing stale data.
            if( descriptor == null )
            {
                InfoPaneRoot.SetActive(false);
                return;
            }

            InfoPaneRoot.SetActive(true);

            BuildableIcon.texture = descriptor.Icon ?? TextureUtils.Missing;
            BuildableName.text    = descriptor.Name;
            BuildableDescription.text = descriptor.Description;

            UpdateRecipeRows(descriptor);
        }

        private void UpdateRecipeRows( BuildableDescriptor sharedDescriptor )
        {
            // A null descriptor or recipe leaves the readout null, which hides all five rows.
            var recipeReadout = sharedDescriptor?.Recipe?.GetRecipeInputReadout(Systems.PlayerData.Player);

            // There are exactly five rows, so inputs past index 4 are not shown. A three-input
            // recipe shows rows 0 to 2 and hides rows 3 and 4.
            SetRecipeRow(RecipeRow0, recipeReadout, 0);
            SetRecipeRow(RecipeRow1, recipeReadout, 1);
            SetRecipeRow(RecipeRow2, recipeReadout, 2);
            SetRecipeRow(RecipeRow3, recipeReadout, 3);
            SetRecipeRow(RecipeRow4, recipeReadout, 4);
        }

        private void SetRecipeRow(RecipeRow row, RecipeInputReadout recipeReadout, int index )
        {
            // If no recipe or recipe index is out of range, disable row and return.
            if( recipeReadout == null || index >= recipeReadout.ItemInput.Count )
            {
                row.gameObject.SetActive(false);
                return;
            }

            row.gameObject.SetActive(true);

            // Each readout entry pairs the recipe input (item id and required count) with the
            // count the player holds.
            var (input, playerCount) = recipeReadout.ItemInput[index];
            var item = Systems.Items.ItemDictionary.GetDescriptor(input.ItemId);

            if( item != null )
            {
                row.SetItem(item.Name, item.Icon, input.Count, playerCount);
                return;
            }
            
            // An input whose item has no descriptor still takes its row, shown as "ERROR" with the
            // missing texture and zero counts.
            row.SetItem("ERROR", TextureUtils.Missing, 0, 0);
        }
    }
}
