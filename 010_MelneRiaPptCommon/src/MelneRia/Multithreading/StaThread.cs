/*
 * Runs queued callback items on one dedicated single-threaded-apartment thread, as COM objects
 * such as PowerPoint's require. Start launches a loop that blocks on the shared queue and executes
 * items in arrival order. Stop sets the stop event, adds a null item to wake a blocked Take, waits
 * for the thread to end and then disposes the queue.
 */
namespace MelneRia.Multithreading {
    using System.Collections.Concurrent;
    using System.Threading;

    internal class StaThread {
        private readonly BlockingCollection<SendOrPostCallbackItem> _mQueueConsumer;
        private readonly Thread _mStaThread;
        private readonly ManualResetEvent _mStopEvent = new ManualResetEvent(false);

        internal StaThread(BlockingCollection<SendOrPostCallbackItem> reader) {
            _mQueueConsumer = reader;
            _mStaThread = new Thread(Run);
            _mStaThread.Name = "STA Worker Thread";
            _mStaThread.SetApartmentState(ApartmentState.STA);
        }

        internal void Start() {
            _mStaThread.Start();
        }

        internal void Join() {
            _mStaThread.Join();
        }

        private void Run() {
            while (true) {
                // Checked without waiting before each Take. A stop therefore takes effect only
                // after the item currently running finishes.
                bool stopRequested = _mStopEvent.WaitOne(0);
                if (stopRequested) {
                    return;
                }

                SendOrPostCallbackItem item = _mQueueConsumer.Take();
                // Null is the wake-up item that Stop adds, so it is skipped rather than executed.
                if (item != null) {
                    item.Execute();
                }
            }
        }

        internal void Stop() {
            _mStopEvent.Set();
            // Without this item, a thread blocked in Take on an empty queue would never return and
            // Join would hang. Items still queued after the next one taken are left unexecuted.
            _mQueueConsumer.Add(null);
            _mStaThread.Join();
            // Disposes the collection passed to the constructor, so the producer must not add to
            // it after Stop.
            _mQueueConsumer.Dispose();
        }
    }
}
