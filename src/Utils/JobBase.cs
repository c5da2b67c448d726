/*
 * Base for jobs executed with a cancellation token, holding a completion callback.
 */
using System;
using System.Threading;

namespace IXNOREN.Utils
{
   public abstract class JobBase
   {
      public Action<JobBase, bool> OnJobComplete { get; set; }

      public abstract void Execute(CancellationToken cancellationToken);
   }
}
