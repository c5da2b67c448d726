/*
 * Runs one batch of queued database commands on a job thread, using a single DatabaseContext.
 * Execute drains the queue into two lists: commands that store results or run their own command,
 * and plain commands. The first list runs one command at a time, then the plain commands are
 * joined into SQL text and run in transactional batches. Each command that is reached is marked
 * HasRun, gets HasFailed when it errors, and is handed back to CommandPool for its callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;

using IXNOREN.Utils;


namespace IXNOREN.Database
{
    public sealed class DatabaseCommandQueueJob : JobBase
    {
        /// <summary>
        /// Character limit on the joined SQL of one simple batch; it is checked before each append,
        /// so a batch can run past it by one query.
        /// </summary>
        private const int BatchLength = 100_000;

        public DatabaseCommandPool CommandPool;
        public ConcurrentQueue<DatabaseCommandBase> CommandQueue;

        private CancellationToken Cancellation;

        public override void Execute(CancellationToken cancellationToken)
        {
            Cancellation = cancellationToken;

            var stopwatch = Stopwatch.StartNew();
            var queue = new List<DatabaseCommandBase>(CommandQueue.Count);
            var customQueue = new List<DatabaseCommandBase>(CommandQueue.Count);

            while (CommandQueue.Count > 0)
            {
                if (CommandQueue.TryDequeue(out var command))
                {
                    if (command.StoreResults || command.RunsOwnCommand)
                    {
                        customQueue.Add(command);
                    }
                    else
                    {
                        queue.Add(command);
                    }
                }
                else
                {
                    // Commands still left in the queue are cleared here and never get a callback.
                    Logger.Error($"Something odd happened. Failed to dequeue database command from queue. Clearing queue.");
                    CommandQueue.Clear();
                    break;
                }
            }

            // Custom commands run before simple ones, and both use this one context.
            using (var context = new DatabaseContext())
            {
                ProcessCustomCommands(context, customQueue);
                ProcessSimpleCommands(context, queue);
            }

            stopwatch.Stop();

            if (Cancellation.IsCancellationRequested)
            {
                Logger.Warning("DatabaseCommandQueueJob was cancelled prematurely.");
            }
        }

        private void ProcessSimpleCommands(DatabaseContext context, List<DatabaseCommandBase> commandQueue)
        {
            if (commandQueue.Count == 0)
            {
                return;
            }

            // Each batch returns the index just past the last command it consumed, and it always
            // consumes at least one, so the loop keeps moving; cancellation is checked only
            // between batches.
            for (int i = 0; i < commandQueue.Count && !Cancellation.IsCancellationRequested;)
            {
                i = ProcessSimpleCommandBatch(context, commandQueue, i);
            }
        }

        private int ProcessSimpleCommandBatch(DatabaseContext context, List<DatabaseCommandBase> commandQueue, int start)
        {
            bool success = false;
            var sb = new StringBuilder(commandQueue.Count * 64);
            var query = string.Empty;

            var i = start;
            try
            {
                using var transaction = context.DbConnection.BeginTransaction();

                // Example: if every appended line is 50 characters, the 2,000th line brings the
                // length to exactly 100,000 and ends the batch.
                while (i < commandQueue.Count && sb.Length < BatchLength)
                {
                    var builtQuery = commandQueue[i].CreateQuery();

                    // Empty queries are skipped but still counted, so their commands are still
                    // marked as run.
                    if (!string.IsNullOrEmpty(builtQuery))
                    {
                        sb.AppendLine(builtQuery);
                    }

                    i++;
                }

                query = sb.ToString();
                context.ExecuteNonQuery(query);

                transaction.Commit();
                success = true;
            }
            catch (Exception ex)
            {
                Logger.CatchMessage(ex, $"Exception caught while processing batched simple database commands. Commands in failed queue: {string.Join(",", commandQueue.Select(c => c.GetType().Name).ToList())}");
                // A failure marks every remaining command as failed, not only this batch, and ends
                // the outer loop, so later commands are never tried.
                i = commandQueue.Count;
            }
            finally
            {
                // Commands start through i-1 share one outcome, because the batch commits as a
                // whole or not at all.
                for (int j = start; j < i; j++)
                {
                    var command = commandQueue[j];
                    command.HasRun = true;
                    command.HasFailed = !success;
                    CommandPool.EnqueueCompletedCommandCallback(command);
                }
            }
            return i;
        }

        private void ProcessCustomCommands(DatabaseContext context, List<DatabaseCommandBase> commandQueue)
        {
            if (commandQueue.Count == 0)
            {
                return;
            }

            foreach (var command in commandQueue)
            {
                // Commands after a cancellation are not run and get no callback.
                if (Cancellation.IsCancellationRequested)
                {
                    break;
                }

                // Each command runs on its own, so one failure does not stop the rest.
                try
                {
                    // RunsOwnCommand takes priority when StoreResults is also set.
                    if (command.RunsOwnCommand)
                    {
                        command.RunCommand(context);
                    }
                    else
                    {
                        string query = command.CreateQuery();

                        if (string.IsNullOrEmpty(query))
                        {
                            // The finally block still runs on continue, so a command with no query
                            // is marked as run and gets its callback, without being marked failed.
                            continue;
                        }

                        if (command.StoreResults)
                        {
                            command.Results = context.ExecuteReader(query);
                        }
                        else
                        {
                            context.ExecuteNonQuery(query);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.CatchMessage(ex, $"Exception caught while running custom database command '{command.GetType()}'");
                    // This method sets HasFailed only on failure and never clears it.
                    command.HasFailed = true;
                }
                finally
                {
                    command.HasRun = true;
                    CommandPool.EnqueueCompletedCommandCallback(command);
                }
            }
        }
    }
}
