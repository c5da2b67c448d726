/*
 * Lets any caller raise a save request that reaches every SaveTriggeredEvent subscriber.
 */
namespace IXNOREN.SaveLoad
{
    public sealed class SaveEvents
    {
        public delegate void OnSaveTriggered(SaveAction action);

        public event OnSaveTriggered SaveTriggeredEvent;

        public void TriggerSaveTriggeredEvent(SaveAction action)
        {
            SaveTriggeredEvent?.Invoke(action);
        }
    }
}
