/*
 * Builds one selectable button per BuildSet enum value when the component starts. Each button gets
 * a GUI view that holds a BuildSetGuiResource for its set.
 */
using System;
using IXNOREN.Build;
using IXNOREN.Utils;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class BuildSetGrid : IXNORENBehaviour
    {
        public GameObject ButtonPrefab;
        
        private void Start()
        {
            GenerateBuildSetButtons();
        }

        private void GenerateBuildSetButtons()
        {
            // Enum.GetValues returns the members sorted by underlying value, which sets the order
            // of the buttons.
            var buildSets = (BuildSet[])Enum.GetValues(typeof(BuildSet));

            foreach( var buildSet in buildSets )
            {
                var buttonGo = Instantiate(ButtonPrefab);
                buttonGo.transform.SetParent(this.transform);
                // SetParent keeps the world transform by default, which can change the local
                // scale, so the scale is reset to one afterwards.
                buttonGo.transform.localScale = Vector3.one;

                var iconTextButton = buttonGo.GetComponent<GuiIconTextButton>();

                // An instance without a GuiIconTextButton stays as a child but gets no view or
                // label.
                if( iconTextButton != null )
                {
                    // The view is looked up by a name built from the set, so building the buttons
                    // again reuses one view per set.
                    var guiView = GuiManager.Instance.Views.GetOrCreateView($"BuildSetGrid {buildSet}", new[] { GuiResourceType.BuildSet });
                    guiView.SetResource(new BuildSetGuiResource(buildSet));
                    iconTextButton.TextElement.text = $"{buildSet}";
                    iconTextButton.SetWatchedView(guiView);
                }
            }
        }
    }
}
