// Stand-in for the WPF dispatcher's synchronization context, whose constructor Mono does not implement:
// one queue, run on the caller's thread when the caller says so, as a WPF host's dispatcher runs its own.
using System.Collections.Generic;
using System.Threading;

namespace System.Windows.Threading
{
    public sealed class QueueSynchronizationContext : SynchronizationContext
    {
        private readonly Queue<KeyValuePair<SendOrPostCallback, object>> queue = new Queue<KeyValuePair<SendOrPostCallback, object>>();

        /// <summary>Makes a new context the current one of this thread and returns it.</summary>
        public static QueueSynchronizationContext Install()
        {
            var context = new QueueSynchronizationContext();
            SetSynchronizationContext(context);
            return context;
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (this.queue)
            {
                this.queue.Enqueue(new KeyValuePair<SendOrPostCallback, object>(d, state));
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            d(state);
        }

        /// <summary>Runs what was posted, and what that posts in turn, until the queue is empty.</summary>
        public void RunPending()
        {
            while (true)
            {
                KeyValuePair<SendOrPostCallback, object> item;
                lock (this.queue)
                {
                    if (this.queue.Count == 0)
                    {
                        return;
                    }

                    item = this.queue.Dequeue();
                }

                item.Key(item.Value);
            }
        }
    }
}
