/*
 * Carries one event that names the option types that changed; duplicates within a call collapse
 * into one set.
 */
using System.Collections.Generic;
using System.Linq;

namespace IXNOREN
{
	public sealed class GameOptionsEvents
	{
		public delegate void OnOptionsUpdated(HashSet<OptionType> options);
		public event OnOptionsUpdated OptionsUpdatedEvent;

		public void TriggerOptionsUpdatedEvent(params OptionType[] options)
		{
			OptionsUpdatedEvent?.Invoke(options.ToHashSet());
		}
	}
}
