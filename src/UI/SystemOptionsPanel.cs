/*
 * Shows one options sub-panel according to which GUI button was clicked, listening to GuiManager's
 * button-clicked event from Start to OnDestroy. Every click hides all five panels first, then
 * shows the panels matching the button id, which is compared in lowercase. The general, graphics
 * and audio buttons show the parent panel together with their own panel; the controls button shows
 * its panel alone. Any other button id leaves every panel hidden.
 */
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class SystemOptionsPanel : MonoBehaviour
    {
        public GameObject ParentOptionsPanel;
        public GameObject GeneralOptionsPanel;
        public GameObject GraphicsOptionsPanel;
        public GameObject ControlsOptionsPanel;
        public GameObject AudioOptionsPanel;


        void Start()
        {
            GuiManager.Instance.Events.GuiButtonControllerClickedEvent += OnGuiButtonControllerClicked;
        }

        void OnDestroy()
        {
            GuiManager.Instance.Events.GuiButtonControllerClickedEvent -= OnGuiButtonControllerClicked;
        }

        void OnGuiButtonControllerClicked(ButtonController button, string buttonId)
        {
            // This runs for every ButtonController click, so clicking an unrelated button also
            // hides all the options panels.
            ParentOptionsPanel.SetActive(false);
            GeneralOptionsPanel.SetActive(false);
            GraphicsOptionsPanel.SetActive(false);
            AudioOptionsPanel.SetActive(false);
            ControlsOptionsPanel.SetActive(false);

            switch (buttonId.ToLower())
            {
                case "optionsbutton":
                    ParentOptionsPanel.SetActive(true);
                    break;

                case "generaloptionsbutton":
                    ParentOptionsPanel.SetActive(true);
                    GeneralOptionsPanel.SetActive(true);
                    break;

                case "graphicsoptionsbutton":
                    ParentOptionsPanel.SetActive(true);
                    GraphicsOptionsPanel.SetActive(true);
                    break;

                case "audiooptionsbutton":
                    ParentOptionsPanel.SetActive(true);
                    AudioOptionsPanel.SetActive(true);
                    break;

                case "controlsoptionsbutton":
                    // The controls panel is shown without the parent options panel, unlike the
                    // other sub-panels.
                    ControlsOptionsPanel.SetActive(true);
                    break;
            }
        }
    }
}
