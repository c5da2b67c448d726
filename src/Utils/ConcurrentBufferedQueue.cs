/*
 * A double buffer of two concurrent queues whose front and back roles SwapBuffers exchanges under
 * a lock. Both properties stay null until the first SwapBuffers call, which makes QueueA the
 * front.
 */
using System.Collections.Concurrent;

namespace IXNOREN.Utils
{
    public sealed class ConcurrentBufferedQueue<T>
    {
        private ConcurrentQueue<T> QueueA = new ConcurrentQueue<T>();
        private ConcurrentQueue<T> QueueB = new ConcurrentQueue<T>();

        public ConcurrentQueue<T> FrontBuffer { get; private set; }
        public ConcurrentQueue<T> BackBuffer { get; private set; }

        private object QueueLock = new object();

        /// <summary>
        /// Swapping exchanges only the references; items stay in the queue they were enqueued to.
        /// </summary>
        public void SwapBuffers()
        {
            lock (QueueLock)
            {
                if (FrontBuffer == QueueA)
                {
                    FrontBuffer = QueueB;
                    BackBuffer = QueueA;
                }
                else
                {
                    FrontBuffer = QueueA;
                    BackBuffer = QueueB;
                }
            }
        }
    }
}
