/*
 * Holds statistics for a transaction manager: totals for queued, processed, successful, async,
 * dropped, timeout-dropped, failed and timed-out items, plus a throughput rate and a duration
 * average. It also keeps references to the current and previous transaction and two client slots.
 * No method here increments the totals; callers update the exposed counters directly. The string
 * form reads the transaction id and last response from the current transaction, falling back to
 * the previous one.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Plugins;

namespace BelnoRo.Core.Performance
{
	/// <summary>
	/// Statistics manager that is able to encapsulate the work being done by a transaction manager.
	/// It counts the queued, processed, successful, dropped, failed and timed out transactions
	/// and averages the throughput and the transaction duration.
	/// </summary>
	public class TransactionManagerStatistics<T> where T : class, ITransaction
	{
		private const int PerformanceFilterTimeSeconds = 2;

		#region Private fields
		private readonly string _managerTypeString;
		#endregion

		#region Constructors
		public TransactionManagerStatistics()
			: this("Dummy", -1, 0, 0, 0, 0, 0, 0, 0, 0) { }

		/// <summary>
		/// The manager's runtime type name labels the output, so manager must not be null.
		/// </summary>
		public TransactionManagerStatistics(object manager)
			: this(manager.GetType().Name, PerformanceFilterTimeSeconds, 0, 0, 0, 0, 0, 0, 0, 0) { }

		public TransactionManagerStatistics(object manager, int performanceFilterTime)
			: this(manager.GetType().Name, performanceFilterTime, 0, 0, 0, 0, 0, 0, 0, 0) { }

		/// <summary>
		/// Each long argument seeds the matching counter, letting a caller start from existing
		/// totals.
		/// </summary>
		public TransactionManagerStatistics(string manager, int performanceFilterTime, int queuedItem, long processedItems, long timedoutItems, long droppedItems, long timeoutDroppedItems, long successfulItems, long asyncItems, long failedItems)
		{
			_managerTypeString = manager;

			Holder = new AtomicObject<IBMSClient>();
			MainPlugin = new AtomicObject<IBMSClient>();

			QueuedItems = new AtomicLong(queuedItem);
			ProcessedItems = new AtomicLong(processedItems);
			DroppedItems = new AtomicLong(droppedItems);
			TimeoutDroppedItems = new AtomicLong(timeoutDroppedItems);
			TimedoutItems = new AtomicLong(timedoutItems);
			SuccessfullItems = new AtomicLong(successfulItems);
			AsyncItems = new AtomicLong(asyncItems);
			FailedItems = new AtomicLong(failedItems);
			Throughput = new OperationsPerformanceCounter(performanceFilterTime, 250);
			Duration = new DurationPerformanceCounter(PerformanceFilterTimeSeconds, 250);

			CurrentTransaction = new AtomicObject<T>();
			PreviousTransaction = new AtomicObject<T>();
		}
		#endregion

		#region Interprocess methods
		public AtomicObject<IBMSClient> Holder { get; }
		public AtomicObject<IBMSClient> MainPlugin { get; }
		public AtomicLong QueuedItems { get; }
		public AtomicLong ProcessedItems { get; }
		public AtomicLong SuccessfullItems { get; }
		public AtomicLong AsyncItems { get; }
		public AtomicLong DroppedItems { get; }
		public AtomicLong TimeoutDroppedItems{ get; }
		public AtomicLong FailedItems { get; }
		public AtomicLong TimedoutItems { get; }
		public OperationsPerformanceCounter Throughput { get; }
		public DurationPerformanceCounter Duration { get; }

		public AtomicObject<T> CurrentTransaction { get; }
		public AtomicObject<T> PreviousTransaction { get; }

		/// <summary>
		/// Returns the current transaction's ID if one is set, else the previous one's, else -1.
		/// </summary>
		public int TransactionId => CurrentTransaction.Value?.ID ?? PreviousTransaction.Value?.ID ?? -1;
		/// <summary>
		/// Uses the same fallback as TransactionId and ends in null when neither transaction is
		/// set.
		/// </summary>
		public object LastResponse => CurrentTransaction.Value?.LastResponseStatsString ?? PreviousTransaction.Value?.LastResponseStatsString;

		public void Reset()
		{
			int tries = 10;
			// Clears only while ProcessedItems is nonzero, in up to 10 passes. The transaction
			// references and client slots are kept.
			while (ProcessedItems.Value != 0 && --tries >= 0)
			{
				ProcessedItems.Reset();
				QueuedItems.Reset();
				DroppedItems.Reset();
				TimeoutDroppedItems.Reset();
				TimedoutItems.Reset();
				SuccessfullItems.Reset();
				FailedItems.Reset();
				AsyncItems.Reset();
				Throughput.Reset();
				Duration.Reset();
			}
		}
		#endregion

		#region Interpretables
		public override string ToString()
		{
			return $"{_managerTypeString} queued: {QueuedItems.Value} ({Throughput.PacketsPerSecond.Value:0.00} [p/s] - transaction time: {Duration.AverageDuration.Value:0.00} [Ms]):\r\n" +
				   $"  Processed: {ProcessedItems.Value}\r\n" +
				   $"  Successful: {SuccessfullItems.Value}\r\n" +
				   $"  Async Message: {AsyncItems.Value}\r\n" +
                   $"  Dropped: {DroppedItems.Value} (of which timedout: {TimeoutDroppedItems.Value})\r\n" +
				   $"  Failed: {FailedItems.Value}\r\n" +
				   $"  Timedout: {TimedoutItems.Value}";
		}
        #endregion
    }
}
