using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Performance
{
	/// <summary>
	/// Duration filters are able to calculate the average duration of a particular
	/// action between calls to Start() and Stop(). To be precise each call to Start()
	/// should be accompanied with a call to stop and each call to Stop() should have a preceding
	/// call to Start().
	/// 
	/// Duration Performance counter are able to average the calculated durations over a set
	/// time and interval. For instance a duration performance counter that is initialized with
	///  a lengthInSeconds of 5 and a measurementIntervalMs of 100 would try to count 5/0.1  = 50 samples 
	///  at an interval of 100 milliseconds. It ounts the number of calls to Stop() and averages 
	///  the measured durations from the calls to Start() and Stop() using these settings.
	/// 
	/// The performance counter counts in "buckets" defined in the constructor. A bucket is
	/// the smallest resolution of time that the duration counter uses. When initializing the
	/// counter with a length of 5 seconds and a measurement interval of 100 milliseconds it
	/// calculates 5/0.1 = 50 buckets to count. So at each measurement interval it stores the
	/// accumulated duration and the number of calls to Stop() into the current bucket, which is then
	/// moved to the next. When the bucket count reaches 50 ofcourse it starts at the beginning again as well.
	/// 
	/// So it is clear that the length of the measurement and the bucket count are directly related 
	/// to the amount of memory being used.
	/// 
	/// When calling the constructor the lengthInSeconds multiplied by 1000 must be dividible by measurementIntervalMs.
	/// If this is not the case an argument exception is thrown.
	/// </summary>
	public class DurationPerformanceCounter
	{
		#region Private Fields
		private readonly AtomicInt _averageOf = new AtomicInt();
		private readonly AtomicULong _averageCount = new AtomicULong();
		private readonly Stopwatch _stopwatch = new Stopwatch();
		private readonly Timer _timer;

		private readonly AtomicDouble[] _averageTimeBuckets;
		private readonly AtomicULong[] _averageCountBuckets;
		private readonly AtomicInt _bucketIndex = new AtomicInt();
		#endregion

		#region Private Buffers
		private readonly AtomicInt _bucketCount = new AtomicInt();
		#endregion

		#region Interprocess methods
		public AtomicDouble AverageDuration { get; } = new AtomicDouble();
		#endregion

		#region Constructors
		/// <summary>
		/// A negative length yields zero buckets and an interval of -1, which keeps the timer
		/// disabled.
		/// </summary>
		public DurationPerformanceCounter(int lengthInSeconds, int measurementIntervalMs)
		{
			var bucketCount = (lengthInSeconds * 1000.0 / measurementIntervalMs);
			// The division must be whole, e.g. 2 s at 250 ms gives 8 buckets, while 1 s at 300 ms
			// throws.
			if (Math.Abs(Math.Ceiling(bucketCount) - Math.Floor(bucketCount)) >= 1e-12 && lengthInSeconds >= 0)
			{
				throw new ArgumentException("lengthInSeconds must be dividible by measurementIntervalMs");
			}

			if (lengthInSeconds < 0)
			{
				measurementIntervalMs = -1;
				bucketCount = 0;
			}

			_bucketIndex.Reset();

			_averageTimeBuckets = Enumerable.Range(0, (int)bucketCount).Select(i => new AtomicDouble()).ToArray();
			_averageCountBuckets = Enumerable.Range(0, (int)bucketCount).Select(i => new AtomicULong()).ToArray();

			BufferLengthInSeconds = lengthInSeconds;
			MeasurementIntervalMs = measurementIntervalMs;

			// Callbacks run on thread-pool threads, concurrently with Start and Stop, which is why
			// every field is atomic.
			_timer = new Timer(_timer_Elapsed, null, measurementIntervalMs, measurementIntervalMs);
		}
		#endregion

		/// <summary>
		/// Stores the running stopwatch total and Stop count in the current bucket, then averages
		/// the difference from the oldest bucket still in the window.
		/// </summary>
		private void _timer_Elapsed(object sender)
		{
			var duration = _stopwatch.Elapsed.TotalMilliseconds;
			var count = _averageCount.Value;

			_averageTimeBuckets[_bucketIndex].Set(duration);
			_averageCountBuckets[_bucketIndex].Set(count);

			if (_bucketIndex.Increment() >= _averageCountBuckets.Length)
			{
				_bucketIndex.Reset();
			}

			if (_bucketCount < _averageCountBuckets.Length)
			{
				_bucketCount.Increment();
			}

			// Until the ring is full, the difference is taken against bucket 0; once full, against
			// the slot about to be overwritten, which is the oldest one.
			var idx = _bucketCount.Value == _averageCountBuckets.Length ? _bucketIndex.Value : 0;
			var oldDuration = _averageTimeBuckets[idx].Value;
			var oldCount = _averageCountBuckets[idx].Value;

			var diffDuration = duration - oldDuration;
			var diffCount = count - oldCount;

			// With no Stop calls in the window the average is 0 instead of a division by zero.
			var averageDuration = diffCount != 0 ? diffDuration / diffCount : 0.0;
			AverageDuration.Set(averageDuration);
			_averageOf.Set((int)diffCount);
		}

		#region Interprocess methods
		public void Start()
		{
			_stopwatch.Start();
		}

		public void Stop()
		{
			_stopwatch.Stop();
			_averageCount.Increment();
		}

		/// <summary>
		/// Pauses the timer so a callback cannot write buckets while the counters are cleared; the
		/// loop repeats only while a concurrent Stop keeps the count nonzero, at most 10 more
		/// times.
		/// </summary>
		public void Reset()
		{
			_timer.Change(Timeout.Infinite, Timeout.Infinite);

			int tries = 10;
			while (_averageCount.Value != 0 && --tries >= 0)
			{
				_averageCount.Reset();
				_stopwatch.Stop();
				_stopwatch.Reset();
				AverageDuration.Reset();
				_averageOf.Reset();
				_stopwatch.Reset();
				_bucketIndex.Reset();
				_bucketCount.Reset();
			}

			// MeasurementIntervalMs is -1 for a negative length, so the timer stays off.
			_timer.Change(MeasurementIntervalMs, MeasurementIntervalMs);
		}
        #endregion

        #region Diagnostics
        public int SamplesIncluded => _averageOf.Value;
		public double BufferedLengthInSeconds => _bucketCount.Value == _averageTimeBuckets.Length ? BufferLengthInSeconds : MeasurementIntervalMs * _bucketCount.Value / 1000.0;
		public int BufferLengthInSeconds { get; }
		public int MeasurementIntervalMs { get; }
		#endregion

		#region Interpretables
		public override string ToString()
		{
			return $"{AverageDuration:0.000} [p/s] (samples: {SamplesIncluded} - length: {BufferedLengthInSeconds:0.00} [S])";
		}
		#endregion
	}
}
