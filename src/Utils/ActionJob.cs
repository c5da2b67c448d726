/*
 * Wraps a delegate as a job; runs nothing if unset and ignores cancellation.
 */
using System;
using System.Threading;

namespace IXNOREN.Utils
{
   public sealed class ActionJob : JobBase
   {
      public Action Action;

      public override void Execute(CancellationToken cancellationToken)
      {
         Action?.Invoke();
      }
   }
}
