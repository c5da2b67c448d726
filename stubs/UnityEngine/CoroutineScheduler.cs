// Not part of Unity's API: runs the stand-in's coroutines from the frame loop. A routine runs to its
// first yield when started; then yield null, WaitForSeconds and CustomYieldInstructions resume
// after Update (from the next frame on), WaitForFixedUpdate after each fixed step,
// WaitForEndOfFrame at the end of the frame; a yielded Coroutine or IEnumerator (started as a
// nested coroutine) resumes its caller as soon as it ends.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// The coroutines started by MonoBehaviours, and when each runs next.
    /// </summary>
    internal static class CoroutineScheduler
    {
        internal enum Phase
        {
            FixedUpdate,
            Update,
            EndOfFrame
        }

        private static readonly List<Coroutine> Running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            Running.Add(coroutine);
            Step(coroutine);
            return coroutine;
        }

        private static void Step(Coroutine coroutine)
        {
            coroutine.LastStepFrame = Time.frameCount;
            bool more;
            try
            {
                more = coroutine.Routine.MoveNext();
            }
            catch (Exception exception)
            {
                Debug.LogException(exception);
                more = false;
            }
            if (!more || coroutine.Finished)
            {
                Finish(coroutine);
                ResumeWaitingOn(coroutine);
                return;
            }
            object current = coroutine.Routine.Current;
            switch (current)
            {
                case WaitForSeconds wait:
                    coroutine.ResumeAt = Time.TimeExact + wait.Seconds;
                    coroutine.Waiting = wait;
                    break;
                case IEnumerator nested:
                    coroutine.Waiting = Start(coroutine.Owner, nested);
                    break;
                default:
                    coroutine.Waiting = current;
                    break;
            }
        }

        /// <summary>
        /// A coroutine that yielded the one that just ended goes on at once, as in Unity.
        /// </summary>
        private static void ResumeWaitingOn(Coroutine ended)
        {
            Coroutine waiting = Running.Find(coroutine => !coroutine.Finished && coroutine.Waiting == ended);
            if (waiting != null && waiting.Owner != null)
            {
                Step(waiting);
            }
        }

        private static void Finish(Coroutine coroutine)
        {
            coroutine.Finished = true;
            Running.Remove(coroutine);
        }

        /// <summary>
        /// Resumes the coroutines whose wait ends at this point of the frame.
        /// </summary>
        internal static void Run(Phase phase)
        {
            foreach (Coroutine coroutine in Running.ToArray())
            {
                if (coroutine.Finished)
                {
                    continue;
                }
                if (coroutine.Owner == null)
                {
                    Finish(coroutine);
                    continue;
                }
                if (IsReady(coroutine, phase))
                {
                    Step(coroutine);
                }
            }
        }

        private static bool IsReady(Coroutine coroutine, Phase phase)
        {
            switch (coroutine.Waiting)
            {
                case WaitForFixedUpdate _:
                    return phase == Phase.FixedUpdate;
                case WaitForEndOfFrame _:
                    return phase == Phase.EndOfFrame;
            }
            if (phase != Phase.Update || coroutine.LastStepFrame == Time.frameCount)
            {
                return false;
            }
            switch (coroutine.Waiting)
            {
                case WaitForSeconds _:
                    return Time.TimeExact >= coroutine.ResumeAt;
                case Coroutine nested:
                    return nested.Finished;
                default:
                    return true;
            }
        }

        internal static void Stop(MonoBehaviour owner, Coroutine coroutine)
        {
            if (coroutine != null && coroutine.Owner == owner)
            {
                Finish(coroutine);
            }
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine found = Running.Find(coroutine => coroutine.Owner == owner && coroutine.Routine == routine);
            if (found != null)
            {
                Finish(found);
            }
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine coroutine in Running.ToArray())
            {
                if (coroutine.Owner == owner)
                {
                    Finish(coroutine);
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine coroutine in Running)
            {
                coroutine.Finished = true;
            }
            Running.Clear();
        }
    }
}
