/*
 * Wraps a ConcurrentQueue as a bounded queue that raises INotifyCollectionChanged events. The
 * events run on the SynchronizationContext that was current when the instance was built, or inline
 * if there was none. Enqueue and TryDequeue hide the base methods rather than override them, so
 * calls through a ConcurrentQueue<T> reference raise no events and skip the capacity clamp.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Threading;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Helpers
{
    public class ObservableConcurrentQueue<T> : ConcurrentQueue<T>, INotifyCollectionChanged
    {
        private readonly SynchronizationContext context = SynchronizationContext.Current;

        public ObservableConcurrentQueue()
        {}
        public int Capacity { get; set; } // Capacity of the queue


        public new void Enqueue(T value)
        {
            base.Enqueue(value);
            // clamp the queue (remove too much items)
            if (Count > Capacity)
            {
                T resultValue;
                base.TryDequeue(out resultValue);
                
            }
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value));
        }

        public new bool TryDequeue(out T result)
        {
            var dequeued = base.TryDequeue(out result);
            if (dequeued)
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, result));
            return dequeued;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        private void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var handler = CollectionChanged;
            if (handler == null) return;
            if (context == null)
                handler(this, e);
            else
                context.Send((state) => { handler(this, e); }, null);
        }
    }
}
