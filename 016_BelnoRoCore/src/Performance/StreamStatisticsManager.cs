/*
 * Tracks both sides of a stream: items are queued, dequeued and then either succeed or fail, each
 * side having its own counters, throughput rate and duration averages. Input time is split in two.
 * InputQueued starts the read clock, and InputDequeue stops it and starts the processing clock,
 * which InputProcessingSuccessful or InputProcessingFailed stops. On output, OutputDequeue starts
 * the write clock and OutputWriteSuccessful or OutputWriteFailed stops it. Each Start needs a
 * matching Stop, since every duration counter averages stopwatch time over Stop calls.
 */
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Performance
{
	/// <summary>
	/// Statistics manager that is able to encapsulate the work being done on a stream.
	/// It counts the input and output items passing through the stream and averages
	/// their throughput and the read, processing and write durations.
	/// </summary>
	public class StreamStatisticsManager
	{
		private const int PerformanceFilterTimeSeconds = 2;

		#region Private fields
		private readonly string _manager;
		#endregion

		#region Constructors
		/// <summary>
		/// The -1 gives every rate and duration counter zero buckets and a timer that never fires,
		/// so those values stay 0 while the plain counts still work.
		/// </summary>
		public StreamStatisticsManager()
			: this("Dummy", -1) { }

		public StreamStatisticsManager(string manager)
			: this(manager, PerformanceFilterTimeSeconds) { }

		/// <summary>
		/// performanceFilterTime is the window in seconds for all five rate and duration counters.
		/// Because they sample every 250 ms, it must be a multiple of 0.25 s; for example, 2 gives
		/// 8 buckets.
		/// </summary>
		public StreamStatisticsManager(string manager, int performanceFilterTime)
		{
			_manager = manager;

			// Input statistics 
			QueuedInputItems = new AtomicLong();
			ProcessedInputItems = new AtomicLong();
			SuccessfullInputItems = new AtomicLong();
			FailedInputItems = new AtomicLong();
			InputThroughput = new OperationsPerformanceCounter(performanceFilterTime, 250);
			InputProcessingDuration = new DurationPerformanceCounter(performanceFilterTime, 250);
			InputReadDuration = new DurationPerformanceCounter(performanceFilterTime, 250);

			// Output statistics
			QueuedOutputItems = new AtomicLong();
			ProcessedOutputItems = new AtomicLong();
			SuccessfullOutputItems = new AtomicLong();
			FailedOutputItems = new AtomicLong();
			OutputThroughput = new OperationsPerformanceCounter(performanceFilterTime, 250);
			OutputWriteDuration = new DurationPerformanceCounter(performanceFilterTime, 250);
		}
		#endregion

		#region Interprocess methods
		public void Reset()
		{
			int tries = 10;
			// The loop runs while either processed count is nonzero, so if both are already
			// 0 nothing is cleared.
			while ((ProcessedInputItems.Value != 0 || ProcessedOutputItems.Value != 0) && --tries >= 0)
			{
				ProcessedInputItems.Reset();
				ProcessedOutputItems.Reset();
				QueuedInputItems.Reset();
				SuccessfullInputItems.Reset();
				FailedInputItems.Reset();
				InputThroughput.Reset();
				InputProcessingDuration.Reset();
				InputReadDuration.Reset();
				QueuedOutputItems.Reset();
				SuccessfullOutputItems.Reset();
				FailedOutputItems.Reset();
				OutputThroughput.Reset();
				OutputWriteDuration.Reset();
			}
		}

		public void OutputQueued()
		{
			QueuedOutputItems.Increment();
		}

		public void OutputDequeue()
		{
			// Mirrors InputDequeue for the output side, which has no read clock, so OutputQueued
			// only counts.
			QueuedOutputItems.Decrement();
			ProcessedOutputItems.Increment();
			OutputThroughput.Increment();
			OutputWriteDuration.Start();
		}

		public void OutputWriteSuccessful()
		{
			OutputWriteDuration.Stop();
			SuccessfullOutputItems.Increment();
		}

		public void OutputWriteFailed()
		{
			OutputWriteDuration.Stop();
			FailedOutputItems.Increment();
		}

		public void InputQueued()
		{
			QueuedInputItems.Increment();
			// The read clock runs from queueing to dequeueing. One stopwatch serves all items, so
			// a second Start while it is already running has no effect.
			InputReadDuration.Start();
		}

		public void InputDequeue()
		{
			InputReadDuration.Stop();
			QueuedInputItems.Decrement();
			// Moves the item from queued to processed and counts it in the input rate before its
			// processing is timed.
			ProcessedInputItems.Increment();
			InputThroughput.Increment();
			InputProcessingDuration.Start();
		}

		public void InputProcessingSuccessful()
		{
			InputProcessingDuration.Stop();
			SuccessfullInputItems.Increment();
		}

		public void InputProcessingFailed()
		{
			InputProcessingDuration.Stop();
			FailedInputItems.Increment();
		}
		#endregion

		#region Diagnostics
		public AtomicLong QueuedInputItems { get; }
		public AtomicLong ProcessedInputItems { get; }
		public AtomicLong SuccessfullInputItems { get; }
		public AtomicLong FailedInputItems { get; }
		public OperationsPerformanceCounter InputThroughput { get; }
		public DurationPerformanceCounter InputProcessingDuration { get; }
		public DurationPerformanceCounter InputReadDuration { get; }

		public AtomicLong QueuedOutputItems { get; }
		public AtomicLong ProcessedOutputItems { get; }
		public AtomicLong SuccessfullOutputItems { get; }
		public AtomicLong FailedOutputItems { get; }
		public OperationsPerformanceCounter OutputThroughput { get; }
		public DurationPerformanceCounter OutputWriteDuration { get; }
		#endregion

		#region Interpretables
		public override string ToString()
		{
			return $"{_manager} queue (in: {QueuedInputItems.Value} - out: {QueuedOutputItems.Value})\r\n" +
				   $"  input: {InputThroughput.PacketsPerSecond:0.00} [p/s] - " +
				   $"read: {InputReadDuration.AverageDuration:0.00} [Ms] - " +
				   $"processing: {InputProcessingDuration.AverageDuration:0.00} [Ms] " +
				    $"(processed: {ProcessedInputItems} - " +
				    $"success: {SuccessfullInputItems} - failed: {FailedInputItems})\r\n" +
				$"  output: {OutputThroughput.PacketsPerSecond:0.00} [p/s] - " +
				    $"processing: {OutputWriteDuration.AverageDuration:0.00} [Ms] " +
				    $"(processed: {ProcessedOutputItems} - " +
				    $"success: {SuccessfullOutputItems} - failed: {FailedOutputItems})";
		}
		#endregion
	}
}
