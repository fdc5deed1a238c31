namespace MelneRia.Multithreading
{
    using System;
    using System.Threading;

    /// <summary>
    /// A callback queued to the STA thread: a Post runs it; a Send runs it, keeps its exception and signals its completion to the waiting sender.
    /// </summary>
    internal class SendOrPostCallbackItem
    {
        private readonly SendOrPostCallback _method;
        private readonly object _state;
        private readonly ExecutionType _executionType;
        private readonly ManualResetEvent _executionComplete = new ManualResetEvent(false);

        internal SendOrPostCallbackItem(SendOrPostCallback callback, object state, ExecutionType executionType)
        {
            _method = callback;
            _state = state;
            _executionType = executionType;
        }

        internal Exception Exception { get; private set; }

        internal WaitHandle ExecutionCompleteWaitHandle
        {
            get { return _executionComplete; }
        }

        internal void Execute()
        {
            // A Post runs unguarded: its exception leaves Execute and the completion event is
            // never set, so only Send items may be waited on.
            if (_executionType == ExecutionType.Post)
            {
                _method(_state);
                return;
            }

            try
            {
                _method(_state);
            }
            catch (Exception ex)
            {
                Exception = ex;
            }
            finally
            {
                // Set in finally so the sender's wait returns even when the callback throws; the
                // sender reads Exception only after this signal.
                _executionComplete.Set();
            }
        }
    }
}
