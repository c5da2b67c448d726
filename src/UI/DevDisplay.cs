/*
 * Developer overlay that shows frame timing, the player's position with zone and region, and the
 * states of the player's leg and arm state machines. Update adds each frame's delta to a running
 * average. At most every 0.5 seconds, and only while the scene is ready and the panel is active,
 * it rewrites the three text blocks. OnInput shows or hides the panel.
 */
using System;
using IXNOREN.Input;
using IXNOREN.Utils;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;

namespace IXNOREN.UI
{
    public sealed class DevDisplay : UIInputHandlerBase 
    {
        public GameObject DisplayPanel;

        public TextMeshProUGUI FrameStatsText;
        private const string FrameStatsFormat =
            "FPS: {0}\n" +
            "MS:  {1}\n" +
            "FC:  {2}";
        
        public TextMeshProUGUI PositionStatsText;
        private const string PositionStatsFormat =
            "Pos: ({0}, {1}, {2})\n" +
            "Zon: {3}\n" +
            "Reg: {4}";

        public TextMeshProUGUI PlayerMovementStateText;

        private const string PlayerMovementStateFormat = "Base State:  {0}\nArms State:  {1}";

        private RunningAverage RunningAverageMs = new RunningAverage(20);

        public override float ThrottleWait
            => 0.5f;
        
        public override bool ShouldThrottle
            => true;

        private void Update()
        {
            // Sampling happens before the throttle check, so the average covers every frame and
            // not only the refreshed ones.
            RunningAverageMs.Add(Time.deltaTime);
            
            if (IsThrottled())
                return;
            
            if (!SceneReady())
                return;
            
            if (DisplayPanel == null || !DisplayPanel.activeInHierarchy)
                return;
            
            UpdateFrameStats();
            UpdatePositionStats();
            UpdatePlayerMovementState();
        }

        private void UpdateFrameStats()
        {
            if (FrameStatsText == null)
                return;

            var timeMs = RunningAverageMs.Average * 1000.0f;
            // An average delta of 0.016 s gives 16 ms and 62.5 FPS.
            var fps = 1000.0f / timeMs;
            var fc = Time.frameCount;

            FrameStatsText.text = string.Format(FrameStatsFormat, $"{fps:F2}", $"{timeMs:F2}", fc);
        }

        private void UpdatePositionStats()
        {
            if (PositionStatsText == null)
                return;

            var posVect = Systems.PlayerData.Player.gameObject.transform.position;
            // Only x and z are used for the lookup; a position outside any zone or region shows
            // "N/A".
            var zone = Systems.World.ZoneMap.GetZoneAt(posVect.x, posVect.z)?.Id ?? "N/A";
            var region = Systems.World.RegionMap.GetRegionAt(posVect.x, posVect.z)?.Id ?? "N/A";

            PositionStatsText.text = string.Format(PositionStatsFormat,
                $"{posVect.x:F2}",
                $"{posVect.y:F2}",
                $"{posVect.z:F2}",
                zone,
                region);
        }

        private void UpdatePlayerMovementState()
        {
            if (PlayerMovementStateText == null)
                return;
            
            var baseState = Systems.PlayerData.Player.LegStateMachine;
            var armsState = Systems.PlayerData.Player.ArmStateMachine;

            PlayerMovementStateText.text = string.Format(PlayerMovementStateFormat,
                baseState.CurrentStateType,
                armsState.CurrentStateType);
        }

        protected override void OnInput(InputAction.CallbackContext context)
        {
            // Nothing toggles while this object is inactive or has no panel.
            if (!gameObject.activeInHierarchy || DisplayPanel == null)
                return;

            // Acting only on the canceled phase means one press-and-release toggles the panel
            // once.
            if (!context.canceled)
                return;

            // The action name is compared case-insensitively, and any other action routed here is
            // ignored.
            if (string.Equals("ToggleDevDisplay", context.action.name, StringComparison.OrdinalIgnoreCase))
                DisplayPanel.SetActive(!DisplayPanel.activeSelf);
        }
    }
}
