/*
 * Runs callbacks after a number of ticks, optionally held back until the GUI HUD or the main scene
 * reports ready. Each Tick first samples both readiness flags and then walks the pending list. An
 * entry counts down only on ticks when it is not waiting for its event, and it runs and is removed
 * once its count reaches zero or below.
 */
using System;
using System.Collections.Generic;
using Unity.Profiling;
using IXNOREN.Utils;

namespace IXNOREN
{
    public sealed class DelayedActionQueue
    {
        public enum DelayedActionEvent
        {
            None,
            GuiReady,
            SceneReady
        }

        private sealed class DelayedAction
        {
            public Action Action;
            public int Ticks;
            public DelayedActionEvent Event;
        }

        private List<DelayedAction> Actions = new List<DelayedAction>();
        private bool HasGuiReadyEventOccurred;
        private bool HasSceneReadyEventOccurred;

        public void Tick()
        {
            CheckForEvents();

            using var tagScope = ProfilerTags.DelayedActionQueueTick.Auto();
            // Walking backwards lets RemoveAt drop the current entry without skipping another one.
            // Entries that an action adds during the loop land past the start index, so they first
            // count on the next Tick.
            for (var i = Actions.Count - 1; i >= 0; i--)
            {
                var delayedAction = Actions[i];
                var waitingForEvent = IsActionWaitingForEvent(delayedAction);
                if (waitingForEvent)
                {
                    continue;
                }

                // The countdown only moves on ticks that find the awaited state: an entry with
                // Ticks 2 and SceneReady runs on the second Tick that sees the scene ready.
                delayedAction.Ticks--;
                if (delayedAction.Ticks <= 0)
                {
                    delayedAction.Action.Invoke();
                    Actions.RemoveAt(i);
                }
            }
        }

        private void CheckForEvents()
        {
            HasGuiReadyEventOccurred = UI.GuiManager.Instance.IsHudReady;
            HasSceneReadyEventOccurred = GameManager.Instance.Scenes?.Main?.Ready ?? false;
        }

        private bool IsActionWaitingForEvent(DelayedAction action)
        {
            return action.Event switch
            {
                DelayedActionEvent.GuiReady => !HasGuiReadyEventOccurred,
                DelayedActionEvent.SceneReady => !HasSceneReadyEventOccurred,
                _ => false
            };
        }

        public void Enqueue(Action action, int ticks, DelayedActionEvent actionEvent = DelayedActionEvent.None)
        {
            // Zero runs the action inside this call and ignores any event. A negative count is
            // queued and runs on the first eligible Tick.
            if (ticks == 0)
            {
                action();
                return;
            }

            Actions.Add(new DelayedAction
            {
                Action = action,
                Ticks = ticks,
                Event = actionEvent
            });
        }
    }
}
