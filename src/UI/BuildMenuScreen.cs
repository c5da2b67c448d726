/*
 * Fills the build menu's icon grid with the buildables of the build set currently picked in the
 * GUI. Start subscribes to build-set invocations and does a first fill with CurrentBuildSet still
 * at its default value. Each invocation of a different set stores that set and rebuilds the grid.
 * OnDestroy removes the subscription.
 */
using IXNOREN.Build;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class BuildMenuScreen : GameMenuScreenBehaviour
    {
        public BuildSetGrid      BuildSetSelection;
        public GuiIconButtonGrid BuildableGrid;


        public override string Id => "BuildMenu";
        public override Input.InputMode InputOverride => Input.InputMode.Menu;
        public override string          Hotkey => "OpenBuildMenu";
        public override GameMenuScreens.GameMenuScreen GameMenuScreen => GameMenuScreens.GameMenuScreen.Build;


        /// <summary>
        /// Holds the default BuildSet value until the first invocation, so the first fill in Start
        /// shows that set.
        /// </summary>
        private BuildSet CurrentBuildSet { get; set; }


        private void Start()
        {
            Systems.Gui.Events.BuildSetResourceInvokedEvent += OnBuildSetResourceInvoked;
            PopulateBuildableGrid();
        }

        private void OnDestroy()
        {
            Systems.Gui.Events.BuildSetResourceInvokedEvent -= OnBuildSetResourceInvoked;
        }

        private void OnBuildSetResourceInvoked( IGuiResource trigger, BuildSet set )
        {
            // Invoking the set already shown is ignored, so repeated clicks do not clear and
            // refill the grid.
            if (set == CurrentBuildSet )
                return;

            CurrentBuildSet = set;

            PopulateBuildableGrid();
        }

        /// <summary>
        /// Clears every view, then puts one BuildableGuiResource per buildable, in lookup order,
        /// into the next open button.
        /// </summary>
        private void PopulateBuildableGrid()
        {
            BuildableGrid.ClearAllViews();

            foreach( var buildable in Systems.Build.BuildableDescriptors.GetAllBuildableEntitiesInSet(CurrentBuildSet) )
            {
                var firstOpenButton = BuildableGrid.GetFirstOpen();

                // With no open button left, the remaining buildables are skipped rather than
                // shown, and a warning is logged once.
                if( firstOpenButton == null )
                {
                    Logger.Warning("Buildable grid is full!");
                    break;
                }

                firstOpenButton.GuiView.SetResource( new BuildableGuiResource(CurrentBuildSet, buildable.Id) );
            }
        }
    }
}
