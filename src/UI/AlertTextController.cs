/*
 * Shows a short localized alert when the player causes a terraform attempt to fail because the
 * ground is too steep or is blocked, then hides the alert again. SetText fills the label, records
 * the time and activates the object. Update runs only while the object is active, so it clears the
 * text and deactivates the object once TextDuration seconds have passed.
 */
using IXNOREN.Entities;
using IXNOREN.Utils;
using IXNOREN.World.Terraform;
using IXNOREN.World;
using TMPro;
using UnityEngine;

namespace IXNOREN.UI
{
    public sealed class AlertTextController : IXNORENBehaviour
    {
        public TextMeshProUGUI Text;
        public float TextDuration = 5.0f;

        private float TextUpdatedAt;

        private void Start()
        {
            Systems.World.Events.TerraformFailedEvent += OnTerraformFailedEvent;
            gameObject.SetActive(false);
        }

        private void Update()
        {
            // With the default 5 seconds, text set at time 10.0 is cleared on the first frame at
            // or after 15.0.
            if (Time.time - TextUpdatedAt >= TextDuration)
            {
                Text.text = string.Empty;
                gameObject.SetActive(false);
            }
        }

        private void SetText(string str)
        {
            Text.text = str;
            TextUpdatedAt = Time.time;
            gameObject.SetActive(true);
        }

        private void OnTerraformFailedEvent(TerraformMode mode, bool outOfRange, bool tooSteep, bool isBlocked, Entity source)
        {
            if (!source.IsPlayer)
                return;

            // Steepness takes precedence when both flags are set; an out-of-range failure on its
            // own shows nothing.
            if (tooSteep)
                SetText(Systems.LocalizedStrings.GetString(LocalizedStringKey.TerraformFailSteepness));
            else if (isBlocked)
                SetText(Systems.LocalizedStrings.GetString(LocalizedStringKey.TerraformFailBlocked));
        }
    }
}
