/*
 * Drives a hinged door that swings ninety degrees either way and keeps its state and progress in
 * synced values. A player interaction picks the opening side from where they stand, or starts
 * closing from the current open side. FixedUpdate then rotates the door in small increments until
 * progress reaches one and the state settles. Rotation is always relative: Start rebuilds a saved
 * pose from the closed model, and each step adds only the change in progress, with the sign chosen
 * by the state. Sounds play when an opening or closed state is entered.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine;
using IXNOREN.Audio;
using IXNOREN.Database;
using IXNOREN.Interactables;
using IXNOREN.Utils;

namespace IXNOREN.Entities
{
    public sealed class InteractableDoor : IXNORENBehaviour, IInteractable, ISyncedComponent
    {
        /// <summary>
        /// Holds a DoorState constant; TransitionElapsed is reset to zero at the start of each
        /// swing.
        /// </summary>
        private SyncedInt State = new SyncedInt();
        private SyncedFloat TransitionElapsed = new SyncedFloat();

        public GameObject Hinge;
        public GameObject Door;

        /// <summary>
        /// TransitionElapsed grows by fixedDeltaTime * OpenRate and is read divided by OpenRate, so
        /// progress advances by fixedDeltaTime per step.
        /// </summary>
        public float OpenRate = 4f;
        public float AudioMinDistance = 1f;
        public float AudioMaxDistance = 10f;

        [ValueDropdown("AllAudioIds")]
        public string AudioOnOpening;
        [ValueDropdown("AllAudioIds")]
        public string AudioOnClosed;

        /// <summary>
        /// Ints so they fit in the SyncedInt; Closed, OpenedOut and OpenedIn are resting states,
        /// and the rest are swings.
        /// </summary>
        private static class DoorState
        {
            public const int Closed = 0;
            public const int OpeningOut = 1;
            public const int OpenedOut = 2;
            public const int OpeningIn = 3;
            public const int OpenedIn = 4;
            public const int ClosingFromOut = 5;
            public const int ClosingFromIn = 6;
        }

        private void Start()
        {
            // Assumes the model starts closed. For closing states the progress p becomes p - 1.
            // For example, ClosingFromOut at p 0.25 turns 90 * -0.75 * +1 = -67.5 degrees: the
            // opened-out pose (-90) already closed by 22.5.
            if (State.Value != DoorState.Closed)
            {
                float progress = Mathf.Clamp01(TransitionElapsed.Value / OpenRate);
                if (State.Value == DoorState.ClosingFromOut || State.Value == DoorState.ClosingFromIn)
                {
                    progress -= 1f;
                }
                SetDoorRotation(progress);
            }
        }

        private void FixedUpdate()
        {
            if (IsStoppedState())
            {
                return;
            }

            // Only the change in clamped progress is applied, so the steps sum to exactly ninety
            // degrees. For example, with fixedDeltaTime 0.02 a swing takes 50 steps whatever
            // OpenRate is, and Clamp01 clips the last step.
            float original = Mathf.Clamp01(TransitionElapsed.Value / OpenRate);

            TransitionElapsed.Value += Time.fixedDeltaTime * OpenRate;

            float finalValue = Mathf.Clamp01(TransitionElapsed.Value / OpenRate);
            float delta = finalValue - original;
            SetDoorRotation(delta);
            // TransitionElapsed is left at its final value; the next accepted OnInteract resets
            // it.
            if (MathUtils.IsOne(finalValue))
            {
                TransitionState();
            }
        }

        private void SetDoorRotation(float progress)
        {
            // Signed degrees about the hinge's up axis through the hinge position; Closed gives
            // direction 0 and so no turn.
            float angle = 90f * progress * GetRotationDirection();
            Door.transform.RotateAround(Hinge.transform.position, Hinge.transform.up, angle);
        }

        private bool IsStoppedState()
        {
            return State.Value == DoorState.Closed || State.Value == DoorState.OpenedIn || State.Value == DoorState.OpenedOut;
        }

        private void TransitionState()
        {
            switch (State.Value)
            {
                case DoorState.OpeningIn:
                    SetDoorState(DoorState.OpenedIn);
                    return;
                case DoorState.OpeningOut:
                    SetDoorState(DoorState.OpenedOut);
                    return;
                case DoorState.ClosingFromOut:
                case DoorState.ClosingFromIn:
                    SetDoorState(DoorState.Closed);
                    return;
            }
        }

        /// <summary>
        /// +1 opens inward and also closes from outward, and -1 does the reverse, so a closing
        /// swing undoes the opening sign.
        /// </summary>
        private float GetRotationDirection()
        {
            switch (State.Value)
            {
                case DoorState.OpeningIn:
                case DoorState.OpenedIn:
                case DoorState.ClosingFromOut:
                    return 1f;
                case DoorState.OpeningOut:
                case DoorState.OpenedOut:
                case DoorState.ClosingFromIn:
                    return -1f;
            }
            return 0f;
        }

        private void SetDoorState(int nextState)
        {
            // Repeated states are ignored, so entry sounds play once per change.
            if (State.Value == nextState)
            {
                return;
            }
            State.Value = nextState;
            switch (State.Value)
            {
                case DoorState.OpenedOut:
                case DoorState.OpenedIn:
                    OnDoorOpened();
                    break;
                case DoorState.Closed:
                    OnDoorClosed();
                    break;

                case DoorState.OpeningOut:
                case DoorState.OpeningIn:
                    OnDoorOpening();
                    break;

                case DoorState.ClosingFromOut:
                case DoorState.ClosingFromIn:
                    OnDoorClosing();
                    break;
            }
        }


        #region AUDIO

        private void OnDoorOpened()
        {
        }

        private void OnDoorClosed()
        {
            Systems.Audio.PlayAudio(AudioOnClosed, AudioCategory.Effect, transform.position, AudioMinDistance, AudioMaxDistance);
        }

        private void OnDoorOpening()
        {
            Systems.Audio.PlayAudio(AudioOnOpening, AudioCategory.Effect, transform.position, AudioMinDistance, AudioMaxDistance);
        }

        private void OnDoorClosing()
        {
        }
        #endregion AUDIO

        #region INTERACTABLE
        /// <summary>
        /// Non-players are refused. During a swing the call is accepted but changes nothing, so a
        /// swing cannot be reversed midway.
        /// </summary>
        public bool OnInteract(Entity who, bool isPlayer)
        {
            if (!isPlayer)
            {
                return false;
            }

            switch (State.Value)
            {
                case DoorState.Closed:
                    DetermineOpeningState(who.gameObject);
                    break;
                case DoorState.OpenedOut:
                    SetDoorState(DoorState.ClosingFromOut);
                    break;
                case DoorState.OpenedIn:
                    SetDoorState(DoorState.ClosingFromIn);
                    break;
                default:
                    return true;
            }
            // Reset after the state change, so the next FixedUpdate starts the swing from zero
            // progress.
            TransitionElapsed.Value = 0;
            return true;
        }

        private void DetermineOpeningState(GameObject whoOpened)
        {
            // An interactor in front of the door (dot with forward >= 0, including exactly side-on
            // or at the same spot) opens it inward; otherwise the door opens outward.
            Vector3 doorToWho = whoOpened.transform.position - transform.position;
            doorToWho.Normalize();
            float dot = Vector3.Dot(transform.forward, doorToWho);
            if (dot >= 0f)
            {
                SetDoorState(DoorState.OpeningIn);
            }
            else
            {
                SetDoorState(DoorState.OpeningOut);
            }
        }

        public bool AllowProximityInteraction()
        {
            return false;
        }

        public string GetHoverText()
        {
            // Any state other than Closed, swings included, offers Close.
            if (State.Value == DoorState.Closed)
            {
                return Systems.LocalizedStrings.GetString(LocalizedStringKey.Open);
            }
            return Systems.LocalizedStrings.GetString(LocalizedStringKey.Close);
        }

        public Color GetOutlineColor()
        {
            return Color.white;
        }

        public bool IsInteractable()
        {
            return true;
        }

        public void OnInteractHoverEnter()
        {
            // Do Nothing
        }

        public void OnInteractHoverExit()
        {
            // Do Nothing
        }

        public void OnInteractProximityEnter()
        {
            // Do Nothing
        }

        public void OnInteractProximityExit()
        {
            // Do Nothing
        }

        #endregion INTERACTABLE

        #region Odin
        /// <summary>
        /// Editor audio id list feeding the two audio dropdowns; AudioIdsNotLoaded is true while it
        /// is empty.
        /// </summary>
        private static List<string> AllAudioIds => EditorAddressableList.AudioIds;
        private static bool AudioIdsNotLoaded => AllAudioIds.Count == 0;
        #endregion Odin
    }
}
