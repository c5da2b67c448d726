/*
 * Collects database commands from callers and runs them as batches in a background job, then
 * returns completion callbacks through a separate bag. EnqueueCommand writes to the front buffer.
 * ProcessCommands swaps the buffers and queues a job over the back buffer.
 * IsProcessingCommandQueue stays set until that job finishes, so calls made in the meantime do
 * nothing. Finished commands come back through EnqueueCompletedCommandCallback, and
 * ProcessCompletedCommands runs their callbacks on the thread that calls it.
 */
using System.Collections.Concurrent;

using IXNOREN.Utils;


namespace IXNOREN.Database
{
    public sealed class DatabaseCommandPool
    {
        private ConcurrentBufferedQueue<DatabaseCommandBase> CommandQueue = new ConcurrentBufferedQueue<DatabaseCommandBase>();
        private ConcurrentBag<DatabaseCommandBase> CompletedCommands = new ConcurrentBag<DatabaseCommandBase>();

        private bool IsProcessingCommandQueue;

        /// <summary>
        /// True only when no job is running and both buffers are empty.
        /// </summary>
        public bool IsEmpty => !IsProcessingCommandQueue && CommandQueue.FrontBuffer.IsEmpty && CommandQueue.BackBuffer.IsEmpty;

        public void EnqueueCommand(DatabaseCommandBase command)
        {
            if (command == null)
            {
                return;
            }

            // Commands that arrive after quitting has begun are dropped, and they get no callback.
            if (GameManager.Instance.IsQuitting)
            {
                return;
            }

            CommandQueue.FrontBuffer.Enqueue(command);
        }

        public void EnqueueCommands(params DatabaseCommandBase[] commands)
        {
            if (commands == null)
            {
                return;
            }

            foreach (var command in commands)
            {
                EnqueueCommand(command);
            }
        }

        public void ProcessCommands()
        {
            if (IsProcessingCommandQueue)
            {
                return;
            }

            SwapCommandQueues();
            ProcessCommandQueue();
        }

        public void ProcessCompletedCommands()
        {
            if (CompletedCommands.IsEmpty)
            {
                return;
            }

            int num = 0;

            // Runs at most 1000 iterations per call, and failed TryTake attempts count toward that
            // limit; any callbacks left over wait for the next call.
            while (!CompletedCommands.IsEmpty && num++ < 1000) // this is just a safety precaution to avoid hard locking.
            {
                if (CompletedCommands.TryTake(out var command))
                {
                    command.OnCompletedCallback(command);
                }
            }
        }

        public void EnqueueCompletedCommandCallback(DatabaseCommandBase command)
        {
            // Only commands that have a callback are stored, so ProcessCompletedCommands can call
            // OnCompletedCallback without a null check.
            if (command?.OnCompletedCallback == null)
            {
                return;
            }

            CompletedCommands.Add(command);
        }

        private void SwapCommandQueues()
        {
            IsProcessingCommandQueue = true;
            CommandQueue.SwapBuffers();
        }

        private void ProcessCommandQueue()
        {
            // No job is queued when nothing was swapped in, so the flag has to be cleared here or
            // ProcessCommands would never run again.
            if (CommandQueue.BackBuffer.Count == 0)
            {
                IsProcessingCommandQueue = false;
                return;
            }

            var job = new DatabaseCommandQueueJob
            {
                CommandPool = this,
                CommandQueue = CommandQueue.BackBuffer,
                OnJobComplete = OnDatabaseCommandQueueJobComplete
            };

            GameManager.Instance.Threads.EnqueueJob(job);
        }

        private void OnDatabaseCommandQueueJobComplete(JobBase job, bool success)
        {
            IsProcessingCommandQueue = false;
        }
    }
}
