/*
 * Shows the prompt for the interactable the player is hovering over or standing near. Hover and
 * proximity events each store their own target, and a hovered target takes priority for Target and
 * TargetGo. The display style follows whichever event arrived last. Proximity prompts follow the
 * object on screen inside a sized box each frame, other prompts stay at the label's starting
 * position, and FixedUpdate refreshes the text while a target exists.
 */
using IXNOREN.Input;
using IXNOREN.Interactables;
using TMPro;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class InteractableInfoController : IXNORENBehaviour
    {
        private enum DisplayStyle
        {
            None,
            Target,
            Proximity
        }

        private const string Template = "[{0}] {1}";

        public float ProximityYOffset = 100;
        public TextMeshProUGUI Text;
        public GameObject BoxHolder;
        public RectTransform BoxRect;

        /// <summary>
        /// The label's position at Start, used whenever the prompt is not following an object.
        /// </summary>
        private Vector3 DefaultScreenPos;

        private IInteractable HoveredTarget;
        private GameObject HoveredTargetGo;

        private IInteractable ProximityTarget;
        private GameObject ProximityTargetGo;

        private DisplayStyle Style;

        private IInteractable Target
            => HoveredTarget ?? ProximityTarget;

        private GameObject TargetGo
            => HoveredTarget == null ? ProximityTargetGo : HoveredTargetGo;

        private void Start()
        {
            PlayerInteractableHandler.InteractableHoverChangeEvent += OnInteractableHoverChange;
            PlayerInteractableHandler.InteractableProximityChangeEvent += OnInteractableProximityChange;

            DefaultScreenPos = Text.transform.position;
            Text.text = string.Empty;
        }

        private void OnDestroy()
        {
            PlayerInteractableHandler.InteractableHoverChangeEvent -= OnInteractableHoverChange;
            PlayerInteractableHandler.InteractableProximityChangeEvent -= OnInteractableProximityChange;
        }

        // We need the updated transform numbers here for the size changes
        private void Update()
        {
            switch (Style)
            {
                case DisplayStyle.Proximity:
                    Text.transform.position = GetTextScreenPos();

                    BoxHolder.transform.position = Text.transform.position;
                    // The box is the text's rendered width plus 10, but never under 100: a width
                    // of 150 gives 160, and 60 gives 100.
                    BoxRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Mathf.Max(100, Text.renderedWidth + 10));

                    BoxHolder.SetActive(true);
                    break;

                case DisplayStyle.None:
                case DisplayStyle.Target:
                default:
                    BoxHolder.SetActive(false);
                    break;
            }
        }

        private void FixedUpdate()
        {
            // Refreshing on a fixed step carries changes in the target's hover text into the label
            // while the target stays the same.
            if (Target == null)
                return;

            RefreshText();
        }

        private void OnInteractableHoverChange(IInteractable from, IInteractable to, GameObject toGo)
        {
            HoveredTarget = to;
            HoveredTargetGo = toGo;
            
            SetStyle(to);
            RefreshText();
        }

        private void OnInteractableProximityChange(IInteractable from, IInteractable to, GameObject toGo)
        {
            ProximityTarget = to;
            ProximityTargetGo = toGo;

            SetStyle(to);
            RefreshText();
        }

        private void SetStyle(IInteractable interactable)
        {
            if (interactable == null)
            {
                Style = DisplayStyle.None;
            }
            else
            {
                // Objects that allow proximity interaction get the floating, text-only prompt;
                // others get the fixed prompt with the interact key.
                Style = interactable.AllowProximityInteraction() 
                    ? DisplayStyle.Proximity
                    : DisplayStyle.Target;   
            }
        }
        
        private void RefreshText()
        {
            var str = string.Empty;
            switch (Style)
            {
                case DisplayStyle.Target:
                    // The Target prompt puts the key bound to the Interact action in brackets
                    // before the hover text.
                    str = string.Format(Template, Systems.Input.GetActionKey("Interact"), Target.GetHoverText());
                    break;
                case DisplayStyle.Proximity:
                    str = Target.GetHoverText();
                    break;
                case DisplayStyle.None:
                    break;
            }

            Text.text = str;
            Text.transform.position = GetTextScreenPos();
        }

        private Vector3 GetTextScreenPos()
        {
            // With no target object, or a destroyed one, the prompt falls back to the default
            // position.
            if (TargetGo == null)
                return DefaultScreenPos;
            
            switch (Style)
            {
                case DisplayStyle.Proximity:
                    var camera = Systems.PlayerData.PlayerCamera;
                    // The world position is projected to screen pixels and raised by
                    // ProximityYOffset, 100 by default, so the text floats above the object.
                    return camera.WorldToScreenPoint(TargetGo.transform.position) + new Vector3(0, ProximityYOffset, 0);

                case DisplayStyle.None:
                case DisplayStyle.Target:
                default:
                    return DefaultScreenPos;
            }
        }
    }
}
