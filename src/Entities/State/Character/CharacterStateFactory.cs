/*
 * Maps each CharacterStateType to the CharacterState class that reports it, and builds fresh
 * states from that map. The map is filled once, in the static constructor. That constructor
 * creates a throwaway instance of every CharacterState subtype the assembly scan returns and reads
 * its StateType.
 */
using System;
using System.Collections.Generic;
using IXNOREN.Utils;

namespace IXNOREN.Entities.State.Character
{
    public static class CharacterStateFactory
    {
        private static Dictionary<CharacterStateType, Type> CharacterStateMap;

        static CharacterStateFactory()
        {
            CharacterStateMap = new Dictionary<CharacterStateType, Type>();

            foreach (Type state in AssemblyUtils.GetAllOfTypeInAssembly<CharacterState>())
            {
                try
                {
                    // The true argument allows a non-public parameterless constructor. If two
                    // classes report the same type, the one later in the scan replaces the
                    // earlier.
                    CharacterState instance = Activator.CreateInstance(state, true) as CharacterState;
                    if (instance != null)
                    {
                        CharacterStateMap[instance.StateType] = state;
                    }
                }
                catch (Exception exc)
                {
                    Logger.CatchMessage(exc, "Exception caught while populating CharacterStateFactory for '" + state.Name + "'");
                }
            }
        }

        public static bool TryCreate(CharacterStateType type, CharacterStateMachine stateMachine, out CharacterState state)
        {
            state = null;

            if (CharacterStateMap.ContainsKey(type) == false)
            {
                return false;
            }

            try
            {
                // Unlike the scan, this call needs a public parameterless constructor. Any
                // exception here is logged and the method returns false.
                state = Activator.CreateInstance(CharacterStateMap[type]) as CharacterState;
                state.SetStateMachine(stateMachine);
                return true;
            }
            catch (Exception exc)
            {
                Logger.CatchMessage(exc, $"Exception caught while instantiating instance of CharacterState for type '{type}'");
            }

            return false;
        }
    }
}
