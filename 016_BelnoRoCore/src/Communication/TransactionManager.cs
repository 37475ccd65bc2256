/*
 * Serializes request/response transactions to an instrument interface. Callers enqueue
 * transactions, and only the transaction at the head of a concurrent queue is sent, through the
 * abstract DoCurrentTransaction, while the rest wait. The head is peeked, not removed, until
 * Response, InvalidResponseReceived, the timeout timer or DropRequest settles it. At that point it
 * is dequeued, handed to the subclass through TrySendResponse or TrySendFailedResponse, and the
 * next one is started. A busy flag, a per-transaction retry budget and a one-shot timeout timer
 * coordinate these paths, which can run on different threads. Statistics record durations, counts
 * and the current and previous transaction.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Performance;

namespace BelnoRo.Core.Communication
{
    /// <summary>
    ///   This class is used to handle commands outgoing and incoming,
    ///   it does not process the commands, but sends it to processable class.
    ///   Once a result comes back from processable class, it is then
    ///   offered back to the producer.  Processable classes are handled in
    ///   a pseudo-synchronized way, with this class buffering the commands.
    /// </summary>
    public abstract class TransactionManager<T, TU, TY, TB> : IDisposable
        where TU : ICommInterface
        where TY : TB
        where TB : class, ITransaction
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="retryCount">Retry counter</param>
        /// <param name="timeoutTime">Transaction timeout in milliseconds</param>
        /// <param name="performanceFilterTime">Performance filter time</param>
        /// <param name="iface">Interface to the instrument</param>
        /// <param name="source">.</param>
        protected TransactionManager(int retryCount, int timeoutTime, int performanceFilterTime, TU iface, Source source)
        {
            // Statistics are labelled with the concrete transaction type's name.
            // Statistics.CurrentTransaction is also the only store of the in-flight transaction,
            // which CurrentTransaction reads back.
            Statistics = new TransactionManagerStatistics<TB>(typeof(TY).Name, performanceFilterTime);
            _retryCount = retryCount;
            _transactionTimeout = timeoutTime;

            _iface = iface;
            _source = source;

            // A System.Threading.Timer built with only a callback has an infinite due time and
            // period, so it stays idle until StartTimeoutTimer arms it.
            _timeoutTimer = new Timer(_timeoutTimer_Elapsed);
        }

        #region [  CTor/DTor  ]

        /// <summary>
        /// On the finalizer path Dispose(false) returns at once, so no failed response is sent and
        /// the timer is not touched from the finalizer thread.
        /// </summary>
        ~TransactionManager()
        {
            Dispose(false);
        }

        #endregion

        #region Private/internal members

        private readonly int _transactionTimeout;
        private readonly int _retryCount;

        /// <summary>
        /// Not readonly, because Dispose sets it to null and Reconnected can recreate it; every use
        /// goes through ?. for that reason.
        /// </summary>
        private Timer _timeoutTimer;

        /// <summary>
        /// Pending transactions. The head is the one in flight, and only TryDequeue removes it,
        /// once it has been answered or failed.
        /// </summary>
        private readonly ConcurrentQueue<TY> _queue = new ConcurrentQueue<TY>();
        /// <summary>
        /// Busy flag: true while the head transaction has been started and not yet settled, so at
        /// most one transaction is outstanding.
        /// </summary>
        private readonly AtomicBool _processing = new AtomicBool();
        private readonly AtomicBool _communicationBlocked = new AtomicBool();
        /// <summary>
        /// Remaining retries for the current transaction, refilled from _retryCount each time
        /// StartNewTransaction starts one.
        /// </summary>
        private readonly AtomicInt _retrysLeft = new AtomicInt();

        private readonly TU _iface;
        private readonly Source _source;

        #endregion

        #region [ Enqueue Tools ]

        /// <summary>
        /// Queues the item and tries to start it. If another transaction is already in flight, the
        /// busy flag refuses the start and the item waits until StartNextTransaction runs.
        /// </summary>
        protected void Enqueue(TY item)
        {
            _queue.Enqueue(item);

            StartNewTransaction();
        }
        /// <summary>
        /// Removes the settled head and closes its bookkeeping: the duration measurement stops, the
        /// counters rise, and the current transaction is cleared and kept as the previous one, so
        /// WaitingResponse turns false.
        /// </summary>
        private bool TryDequeue(out TY transaction)
        {
            bool retVal = _queue.TryDequeue(out transaction);

            if (!retVal)
            {
                return false;
            }

            Statistics.Duration.Stop();
            Statistics.Throughput.Increment();
            Statistics.ProcessedItems.Increment();

            // Set(null) hands back the transaction that was current. A null one, when nothing was
            // started, leaves PreviousTransaction unchanged.
            TB prev = Statistics.CurrentTransaction.Set(null);

            if (prev != null)
            {
                Statistics.PreviousTransaction.Set(prev);
            }

            return true;
        }
        #endregion

        #region [ Transaction Tools ]

        public void Tick(int msPassed) 
        { 
        }

        /// <summary>
        /// Starts the head transaction only when the queue is non-empty, communication is not
        /// blocked and no transaction is in flight. Returns whether a transaction was started.
        /// </summary>
        private bool StartNewTransaction()
        {
            if (!HasItemsQueued)
            {
                return false;
            }

            if (CommunicationBlocked)
            {
                return false;
            }

            // Claims the busy flag. When Set reports that it was already set, another transaction
            // is outstanding and this call backs off.
            if (_processing.Set(true))
            {
                return false;
            }

            StopTimeoutTimer();

            _retrysLeft.Set(_retryCount);
            bool transactionStarted;

            // Each pass starts the duration measurement and tries the head. Unless there is no
            // current transaction or its MustRetry is true, the loop fails and dequeues it and
            // moves on to the next queued item.
            do
            {
                Statistics.Duration.Start();
                transactionStarted = StartCurrentTransaction();

                if (!transactionStarted)
                {
                    if (CurrentTransaction?.AllowedToLog == true)
                    {
                        _iface.LogDebug(LogSource, "Couldn't start transaction: {0} due to {1}", CurrentTransaction, CommunicationBlocked ? "hold off" : "failure");
                    }
                }

                if (CurrentTransaction?.MustRetry != false)
                {
                    break;
                }

                transactionStarted = false;

                SendFailedResponse(false);
            } while (HasItemsQueued);

            // Clears the busy flag when nothing is in flight, so later calls can start the queue
            // again.
            if (!transactionStarted)
            {
                _processing.Set(false);
            }

            return transactionStarted;
        }
        #endregion

        #region [ Timeout Timer ]

        private void StartTimeoutTimer()
        {
            // One-shot: fires once after _transactionTimeout milliseconds, with no period.
            _timeoutTimer?.Change(_transactionTimeout, Timeout.Infinite);
        }

        private void StopTimeoutTimer()
        {
            _timeoutTimer?.Change(Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Timer callback, run on a thread-pool thread when no answer arrives in time. It counts
        /// the timeout and retries the head if the budget and MustRetry allow; otherwise it counts
        /// a timeout drop and moves on.
        /// </summary>
        private void _timeoutTimer_Elapsed(object sender)
        {
            // A NullReferenceException thrown while handling the timeout is caught and ignored; an
            // unhandled exception in a timer callback would end the process.
            try
            {
                StopTimeoutTimer();

                Statistics.TimedoutItems.Increment();

                // Passes default(T) as the response, so a transaction that can't be retried ends
                // in RetryTransaction as dropped, with a failed response.
                if (RetryTransaction(string.Format("Timedout '{0}'", CurrentTransaction), default(T), false))
                {
                    return;
                }

                Statistics.TimeoutDroppedItems.Increment();

                StartNextTransaction();
            }
            catch (NullReferenceException)
            {
            }
        }
        #endregion

        #region [ Retry Tools ]

        /// <summary>
        /// Retries the currentTransaction, unless the retry count has reached its maximum
        /// </summary>
        /// <param name="restartSource"></param>
        /// <param name="response"></param>
        /// <param name="debugPrint"></param>
        /// <returns>
        /// True -> Restart
        /// False -> Done
        /// </returns>
        private bool RetryTransaction(string restartSource, T response, bool debugPrint)
        {
            // A retry needs a remaining count after the decrement and a current transaction whose
            // MustRetry is true. A restart that succeeds keeps the same head in flight and returns
            // true.
            if (_retrysLeft.Decrement() >= 0 && CurrentTransaction?.MustRetry == true)
            {
                if (StartCurrentTransaction() == true)
                {
                    return true;
                }

                if (CurrentTransaction?.AllowedToLog == true)
                {
                    _iface.LogDebug(LogSource, "Can't retry transaction (via {0}): {1}", restartSource, CurrentTransaction);
                }
            }

            if (CurrentTransaction?.AllowedToLog == true && debugPrint)
            {
                _iface.LogDebug(LogSource, "!! ERROR !! Drop transaction (via {0}): {1}", restartSource, CurrentTransaction);
            }

            // No response (default T) counts the transaction as dropped and fails it. A real but
            // rejected response counts as failed and is still forwarded to the producer through
            // SendResponse.
            if (System.Collections.Generic.EqualityComparer<T>.Default.Equals(response, default(T)))
            {
                Statistics.DroppedItems.Increment();
                SendFailedResponse(false);
            }
            else
            {
                Statistics.FailedItems.Increment();
                SendResponse(response);
            }

            _processing.Set(false);
            return false;
        }

        /// <summary>
        /// Fails the head transaction. With clearQueue true the queue is left as it is: only the
        /// busy flag is cleared, and nothing new starts until Enqueue, Reset, StartNextTransaction
        /// or a CommunicationBlocked change does so.
        /// </summary>
        public virtual void DropRequest(bool clearQueue)
        {
            SendFailedResponse(false);

            if (clearQueue)
            {
                _processing.Set(false);
                return;
            }

            StartNextTransaction();
        }

        /// <summary>
        /// Drains the queue and re-enqueues, in their original order, the items that mustRemove
        /// rejects. Removed items count as dropped, and no failed response is sent for them.
        /// </summary>
        public void Reset(Func<TY, bool> mustRemove)
        {
            var requeue = new System.Collections.Generic.List<TY>();

            while (!_queue.IsEmpty)
            {
                if (!_queue.TryDequeue(out TY item))
                {
                    break;
                }
                
                if (mustRemove(item))
                {
                    Statistics.DroppedItems.Increment();
                }
                else
                {
                    requeue.Add(item);
                }
            }

            foreach (TY item in requeue)
            {
                _queue.Enqueue(item);
            }

            StartNewTransaction();
        }
        #endregion

        #region [ Response Tools ]

        /// <summary>
        /// Handles a reply to the head transaction. A valid one is counted as successful and
        /// forwarded; an invalid one goes through RetryTransaction, and unless a retry was started,
        /// the next transaction starts.
        /// </summary>
        public void Response(T response)
        {
            StopTimeoutTimer();

            if (IsValidResponse(CurrentTransaction, response, out bool printDebug, out bool mustRetry))
            {
                Statistics.SuccessfullItems.Increment();
                SendResponse(response);
            }
            else if (RetryTransaction(string.Format("NAK'ed '{0}'", response), response, printDebug))
            {
                return;
            }

            StartNextTransaction();
        }

        protected abstract bool IsValidResponse(TY trans, T response, out bool printDebug, out bool mustRetry);

        /// <summary>
        /// Unsolicited message: it is counted but leaves the queue, timer and busy flag untouched.
        /// The current transaction, which may be null, is passed along for context.
        /// </summary>
        public void AsyncMessage(T response)
        {
            Statistics.AsyncItems.Increment();
            Statistics.Throughput.Increment();
            TrySendAsyncMessage(CurrentTransaction, response);
        }

        #endregion

        #region [ Invalid Response Tools ]

        public void InvalidResponseReceived()
        {
            StopTimeoutTimer();

            if (RetryTransaction(string.Format("INVALID '{0}'", CurrentTransaction), default(T), true))
            {
                return;
            }

            StartNextTransaction();
        }

        #endregion

        #region [ Flow Control ]

        /// <summary>
        /// Recreates the timer if Dispose removed it, then resends the head transaction without
        /// consulting the busy flag.
        /// </summary>
        public void Reconnected()
        {
            if (_timeoutTimer == null)
            {
                _timeoutTimer = new Timer(_timeoutTimer_Elapsed);
            }

            StartCurrentTransaction();
        }

        /// <summary>
        /// Arms the timeout before sending, so the send itself falls inside the timeout window. The
        /// head is only peeked, so it stays queued while in flight. Any failure disarms the timer
        /// and clears the busy flag.
        /// </summary>
        private bool StartCurrentTransaction()
        {
            StartTimeoutTimer();

            if (!_communicationBlocked && _queue.TryPeek(out TY trans))
            {
                if (StartCurrentTransaction(trans))
                {
                    return true;
                }
            }

            StopTimeoutTimer();

            _processing.Set(false);
            return false;
        }

        /// <summary>
        /// Releases the busy flag first, since StartNewTransaction refuses to run while it is set.
        /// </summary>
        public bool StartNextTransaction()
        {
            _processing.Set(false);

            return StartNewTransaction();
        }

        /// <summary>
        /// Records the transaction as current before the subclass sends it, so any reply handler
        /// already finds it in CurrentTransaction.
        /// </summary>
        private bool StartCurrentTransaction(TY trans)
        {
            Statistics.CurrentTransaction.Set(trans);

            return DoCurrentTransaction(trans);
        }

        protected abstract bool DoCurrentTransaction(TY trans);
        #endregion

        #region [  Internal  ]

        protected abstract void TrySendFailedResponse(TY trans, bool aborted);

        /// <summary>
        /// Stops the timer, dequeues the head and reports it as failed. Within this class aborted
        /// is true only when called from Dispose.
        /// </summary>
        protected void SendFailedResponse(bool aborted)
        {
            StopTimeoutTimer();

            if (TryDequeue(out TY item))
            {
                TrySendFailedResponse(item, aborted);
            }
        }

        protected abstract void TrySendResponse(TY trans, T response);

        private void SendResponse(T response)
        {
            StopTimeoutTimer();

            if (TryDequeue(out TY item))
            {
                TrySendResponse(item, response);
            }
        }

        /// <summary>
        ///   Used to send an asynchronous response, will become invalid after requesting
        /// </summary>
        protected abstract void TrySendAsyncMessage(TY trans, T eventResponse);
        #endregion

        #region [ Attributes ]

        /// <summary>
        /// Setting the flag either way calls StartNewTransaction, so clearing it resumes queued
        /// work at once. Setting it does not interrupt a transaction already in flight.
        /// </summary>
        public bool CommunicationBlocked
        {
            get => _communicationBlocked;
            set
            {
                _communicationBlocked.Set(value);
                StartNewTransaction();
            }
        }

        protected bool HasItemsQueued => !_queue.IsEmpty;

        /// <summary>
        /// The cast holds because this class only ever assigns a TY or null to
        /// Statistics.CurrentTransaction.
        /// </summary>
        protected TY CurrentTransaction => (TY)Statistics.CurrentTransaction.Value;

        public bool WaitingResponse => CurrentTransaction != null;

        public TU Iface => _iface;

        public Source LogSource => _source;
        public TransactionManagerStatistics<TB> Statistics { get; }
        #endregion

        #region [ IDisposable Support ]

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposing)
            {
                // Important, do nothing in deconstructor!!
                return;
            }

            // A transaction still in flight is failed with aborted true before the timer is
            // released.
            if (CurrentTransaction != null)
            {
                SendFailedResponse(true);
            }

            _timeoutTimer?.Dispose();
            // Nulling the timer turns later StartTimeoutTimer and StopTimeoutTimer calls into
            // no-ops and lets Reconnected build a new one.
            _timeoutTimer = null;
        }
        #endregion
    }
}
