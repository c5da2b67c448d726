/*
 * Drives the player death overlay as a timed state machine. A player death shows the holder fully
 * transparent, waits, raises the alpha of every child image and text, pauses, and then requests a
 * respawn once. The respawn event starts the reverse fade, and when that finishes the holder is
 * hidden and the machine goes idle. Event handlers only set the state and its start time; Update
 * measures scaled time since that stamp and passes it to the handler for the current state.
 * Subscriptions are made lazily once the scene reports ready, and are removed on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using IXNOREN.Entities;
using IXNOREN.Utils;

namespace IXNOREN.UI
{
    /**
     * Manages the death screen that plays on player death.
     */
    public sealed class DeathScreen : IXNORENBehaviour
    {
        /// <summary>
        /// The order is None, Wait, FadeOut, then Ponder. Ponder lasts until the respawn event
        /// forces FadeIn, and FadeIn returns to None.
        /// </summary>
        private enum ScreenState
        {
            None,
            Wait,
            FadeOut,
            Ponder,
            FadeIn
        }

        public GameObject ScreenHolder = null;
        /// <summary>
        /// Start replaces this with every RawImage under ScreenHolder, inactive ones included, so
        /// values assigned in the inspector are discarded.
        /// </summary>
        public List<RawImage> AllImages = new List<RawImage>();
        public float WaitTime = 2.5f;
        public float FadeTime = 2.5f;
        public float PonderTime = 2.5f;

        /// <summary>
        /// Set once the events are subscribed, so OnDestroy only unsubscribes what was actually
        /// subscribed.
        /// </summary>
        private bool HasRunOnce = false;
        /// <summary>
        /// Ponder runs every frame after PonderTime, so this guard makes it send the respawn
        /// request only once per death.
        /// </summary>
        private bool HasTriggeredRespawn = false;
        /// <summary>
        /// Time.time stamp of the last state change; each handler measures its duration from here,
        /// so every transition must refresh it.
        /// </summary>
        private float TimeOfStateChange = 0f;
        private ScreenState State = ScreenState.None;
        private List<TMPro.TextMeshProUGUI> AllText = new List<TMPro.TextMeshProUGUI>();

        private void Start()
        {
            // Both lists are gathered once, so children added to the holder later are not faded.
            AllText = ScreenHolder.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true).ToList();
            AllImages = ScreenHolder.GetComponentsInChildren<RawImage>(true).ToList();
        }

        private void Update()
        {
            // IsReady is evaluated first, so the subscription happens even while the holder is
            // hidden and idle; otherwise no death could start the sequence.
            if(IsReady() == false || ScreenHolder.activeSelf == false || State == ScreenState.None)
            {
                return;
            }

            float timeSinceState = Time.time - TimeOfStateChange;

            switch(State)
            {
                case ScreenState.Wait:
                    HandleWait(timeSinceState);
                    break;
                case ScreenState.FadeOut:
                    HandleFadeOut(timeSinceState);
                    break;
                case ScreenState.Ponder:
                    HandlePonder(timeSinceState);
                    break;
                case ScreenState.FadeIn:
                    HandleFadeIn(timeSinceState);
                    break;
                default:
                    break;
            }
        }

        private bool IsReady()
        {
            if(HasRunOnce == true)
            {
                return true;
            }

            if(SceneReady() == false)
            {
                return false;
            }

            HasRunOnce = true;
            Systems.Entities.Events.CharacterDeathEvent += OnCharacterDeath;
            Systems.Entities.Events.PlayerRespawnEvent += OnPlayerRespawn;
            return true;
        }

        private void OnDestroy()
        {
            if(HasRunOnce == true)
            {
                Systems.Entities.Events.CharacterDeathEvent -= OnCharacterDeath;
                Systems.Entities.Events.PlayerRespawnEvent -= OnPlayerRespawn;
            }
        }

        private void HandleWait(float sinceState)
        {
            if (sinceState >= WaitTime)
            {
                State = ScreenState.FadeOut;
                TimeOfStateChange = Time.time;
            }
        }

        private void HandleFadeOut(float sinceState)
        {
            // With FadeTime 2.5 and 1.25 s elapsed, progress is 0.5 before easing, and the clamp
            // holds later frames at 1.
            float progress = Mathf.Clamp01(sinceState / FadeTime);
            
            if (progress.IsOne() == false)
            {
                FadeElements(progress);
                return;
            }

            State = ScreenState.Ponder;
            TimeOfStateChange = Time.time;
        }

        private void HandlePonder(float sinceState)
        {
            // Ponder never leaves on its own; after PonderTime it only requests the respawn, and
            // OnPlayerRespawn moves the state on.
            if(sinceState < PonderTime)
            {
                return;
            }

            // Trigger respawn
            if(HasTriggeredRespawn == false)
            {
                HasTriggeredRespawn = true;
                Systems.Entities.Events.TriggerRequestPlayerRespawnEvent();
            }
        }

        private void HandleFadeIn(float sinceState)
        {
            float progress = Mathf.Clamp01(sinceState / FadeTime);
            
            if (progress.IsOne() == false)
            {
                // Here alpha runs the other way, from 1 toward 0.
                FadeElements(1 - progress);
                return;
            }

            State = ScreenState.None;
            TimeOfStateChange = Time.time;
            // Hiding the holder also makes Update skip the machine until the next player death
            // re-activates it.
            ScreenHolder.SetActive(false);
        }

        private void FadeElements(float alpha01)
        {
            // The same eased alpha goes to every image and text, overwriting whatever alpha they
            // were authored with.
            alpha01 = Easing.Ease(EasingType.InOutSine, alpha01);

            foreach (var image in AllImages)
            {
                Color color = image.color;
                color.a = alpha01;
                image.color = color;
            }

            foreach (var image in AllText)
            {
                Color color = image.color;
                color.a = alpha01;
                image.color = color;
            }
        }

        private void OnCharacterDeath(Guid entityId, bool isPlayer)
        {
            if(isPlayer == false)
            {
                return;
            }

            // Zero alpha is written before the holder is shown, so the overlay starts fully
            // transparent.
            FadeElements(0);
            // Only player deaths reach this point, so the holder is shown.
            ScreenHolder.SetActive(isPlayer);
            // Resetting the guard, state and stamp restarts the whole sequence, even if an earlier
            // one was still running.
            HasTriggeredRespawn = false;
            State = ScreenState.Wait;
            TimeOfStateChange = Time.time;
        }

        private void OnPlayerRespawn()
        {
            // Switches to FadeIn from any state; if the holder is hidden, Update skips it, so
            // nothing fades.
            State = ScreenState.FadeIn;
            TimeOfStateChange = Time.time;
        }
    } 
}
