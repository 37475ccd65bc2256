/*
 * Counts items through an ordered queue's life. InputAdded raises a pending count, which
 * InputQueued, InputDropped or InputRepeated move into their own counters. InputDequeue marks an
 * item processed, feeds the throughput rate and starts the duration clock, and InputProcessed or
 * InputFlushed stops it. Every InputDequeue needs one of those two, since the duration counter
 * divides stopwatch time by Stop calls.
 */
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Performance
{
	/// <summary>
	/// Statistics manager that is able to encapsulate the work being done on a queue.
	/// It counts the items passing through the queue and averages the throughput
	/// and the processing duration of the items.
	/// </summary>
	public class OrderedObjectQueueStatistics
	{
		/// <summary>
		/// Averaging window for both counters; sampled every 250 ms this gives 8 buckets.
		/// </summary>
		private const int PerformanceFilterTimeSeconds = 2;

		#region Private fields
		private readonly string _manager;
		#endregion

		#region Constructors
		/// <summary>
		/// The -1 gives both counters zero buckets and timers that never fire, so their averages
		/// stay 0 while the plain counts still work.
		/// </summary>
		public OrderedObjectQueueStatistics()
			: this("Dummy", -1) { }

		public OrderedObjectQueueStatistics(string manager)
			: this(manager, PerformanceFilterTimeSeconds) { }

		/// <summary>
		/// performanceFilterTime is the window in seconds for both counters and must be a whole
		/// multiple of 0.25 s, or their constructors throw.
		/// </summary>
		public OrderedObjectQueueStatistics(string manager, int performanceFilterTime)
		{
			_manager = manager;

			AddedInputItems = new AtomicUInt();
			QueuedInputItems = new AtomicUInt();
			ReorderingInputItems = new AtomicUInt();
			RepeatedInputItems = new AtomicUInt();
			DroppedInputItems = new AtomicUInt();
			LostInputItems = new AtomicUInt();
			FlushedInputItems = new AtomicUInt();
			ProcessedInputItems = new AtomicLong();
			InputThroughput = new OperationsPerformanceCounter(performanceFilterTime, 250);
			InputProcessingDuration = new DurationPerformanceCounter(performanceFilterTime, 250);
		}
		#endregion

		#region Interprocess methods
		public void Reset()
		{
			int tries = 10;
			// Clearing runs only while ProcessedInputItems is nonzero, and it repeats up to 10
			// times if another thread increments the count meanwhile.
			while (ProcessedInputItems.Value != 0 && --tries >= 0)
			{
				ProcessedInputItems.Reset();
				AddedInputItems.Reset();
				QueuedInputItems.Reset();
				ReorderingInputItems.Reset();
				RepeatedInputItems.Reset();
				DroppedInputItems.Reset();
				LostInputItems.Reset();
				FlushedInputItems.Reset();
				InputThroughput.Reset();
				InputProcessingDuration.Reset();
			}
		}

		public void InputAdded()
		{
			AddedInputItems.Increment();
		}

		public void InputQueued()
		{
			QueuedInputItems.Increment();
			// AddedInputItems therefore holds only items not yet queued, dropped or repeated.
			AddedInputItems.Decrement();
		}

		public void InputReordering()
		{
			ReorderingInputItems.Increment();
		}

		public void InputDequeue()
		{
			QueuedInputItems.Decrement();
			ProcessedInputItems.Increment();
			InputThroughput.Increment();
			InputProcessingDuration.Start();
		}

		public void InputDropped()
		{
			DroppedInputItems.Increment();
			AddedInputItems.Decrement();
		}

		public void InputRepeated()
		{
			RepeatedInputItems.Increment();
			AddedInputItems.Decrement();
		}

		/// <summary>
		/// Unlike the dropped and repeated paths, a lost item leaves AddedInputItems unchanged.
		/// </summary>
		public void InputLost()
		{
			LostInputItems.Increment();
		}

		public void InputFlushed()
		{
			InputProcessingDuration.Stop();
			FlushedInputItems.Increment();
		}

		/// <summary>
		/// The item was already counted as processed by InputDequeue.
		/// </summary>
		public void InputProcessed()
		{
			InputProcessingDuration.Stop();
		}
		#endregion

		#region Diagnostics
		public AtomicUInt AddedInputItems { get; }
		public AtomicUInt QueuedInputItems { get; }
		public AtomicUInt ReorderingInputItems { get; }
		public AtomicLong ProcessedInputItems { get; }
		public AtomicUInt RepeatedInputItems { get; }
		public AtomicUInt DroppedInputItems { get; }
		public AtomicUInt LostInputItems { get; }
		public AtomicUInt FlushedInputItems { get; }
		public OperationsPerformanceCounter InputThroughput { get; }
		public DurationPerformanceCounter InputProcessingDuration { get; }
        #endregion

        #region Interpretables
        public override string ToString()
		{
			return $"{_manager} queue (in: {QueuedInputItems.Value})\r\n" +
				   $"  input: {InputThroughput.PacketsPerSecond:0.00} [p/s] - " +
				   $"processing: {InputProcessingDuration.AverageDuration:0.00} [Ms] " +
				    $"(processed: {ProcessedInputItems} - " +
				    $"dropped: {DroppedInputItems} - repeated: {RepeatedInputItems} - reordered: {ReorderingInputItems})";
		}
        #endregion
    }
}
