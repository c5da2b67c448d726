/*
 * Registers with the save system on the first Update, guarded by IsRegistered so it subscribes
 * only once. OnDestroy unsubscribes only when a subscription was made. The spinner countdown runs
 * in Update from the frame time.
 */
using IXNOREN.SaveLoad;
using UnityEngine;

namespace IXNOREN.UI
{
    /// <summary>
    /// Shows the save spinner for DisplayDuration seconds after each runtime save; the
    /// world generation save, the default action, shows none.
    /// </summary>
    public sealed class SaveIndicator : IXNORENBehaviour
    {
        public GameObject Spinner;
        
        public float DisplayDuration => 1f;


        private bool  IsRegistered     = false;
        private float DisplayRemaining = 0f;


        private void Update()
        {
            RegisterEvents();

            // The countdown runs only while time remains. At 60 fps, one second lasts about 60
            // frames before the spinner hides.
            if (DisplayRemaining > 0)
            {
                DisplayRemaining -= Time.deltaTime;
                if (DisplayRemaining <= 0)
                    Spinner.SetActive(false);
            }
        }

        private void RegisterEvents()
        {
            if (IsRegistered)
                return;

            Systems.Saves.Events.SaveTriggeredEvent += OnSave;
            IsRegistered = true;
        }

        private void OnDestroy()
        {
            if (!IsRegistered)
                return;

            Systems.Saves.Events.SaveTriggeredEvent -= OnSave;
            IsRegistered = false;
        }

        private void OnSave( SaveAction action )
        {
            if (action == SaveAction.WorldGeneration)
                return;

            // A save during an active display restarts the full second.
            DisplayRemaining = DisplayDuration;
            Spinner.SetActive(true);
        }
    }
}
