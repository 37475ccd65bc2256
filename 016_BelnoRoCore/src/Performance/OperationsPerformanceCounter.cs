/*
 * Measures an event rate over a sliding window. Increment bumps a running total, and a timer
 * snapshots that total into a ring of buckets once per interval. The rate is the gain since the
 * oldest kept snapshot divided by the time that gain spans.
 */
using BelnoRo.Core.Atomics;
using System;
using System.Linq;
using System.Threading;

namespace BelnoRo.Core.Performance
{
	public class OperationsPerformanceCounter : IDisposable
	{
		/// <summary>
		/// Ring of cumulative counter snapshots; a 2 s window at 250 ms holds 8 of them.
		/// </summary>
		private readonly AtomicULong[] _buckets;
		private readonly Timer _timer;
		private readonly AtomicDouble _packetsPerSecond = new AtomicDouble();
		private readonly AtomicInt _averageOf = new AtomicInt();
		private readonly AtomicULong _counter = new AtomicULong();
		private readonly AtomicInt _bucketIndex = new AtomicInt();
		private readonly AtomicInt _bucketCount = new AtomicInt();

		public OperationsPerformanceCounter(int lengthInSeconds, int measurementIntervalMs)
		{
			var bucketCount = (lengthInSeconds * 1000.0 / measurementIntervalMs);
			// The window must be a whole number of intervals: 2 s at 300 ms gives 6.67 buckets and
			// throws. A negative length skips this check.
			if (Math.Abs(Math.Ceiling(bucketCount) - Math.Floor(bucketCount)) >= 1e-12 && lengthInSeconds >= 0)
			{
				throw new ArgumentException("lengthInSeconds must be dividible by measurementIntervalMs");
			}

			if (lengthInSeconds < 0)
			{
				// A negative length gives zero buckets and a period of -1, which Timer treats as
				// infinite, so the callback never runs.
				measurementIntervalMs = -1;
				bucketCount = 0;
			}

			_bucketIndex.Reset();

			_buckets = Enumerable.Range(0, (int)bucketCount).Select(i => new AtomicULong()).ToArray();

			BufferLengthInSeconds = lengthInSeconds;
			MeasurementIntervalMs = measurementIntervalMs;

			_timer = new Timer(_timer_Elapsed, null, measurementIntervalMs, measurementIntervalMs);
		}

		#region Event Handlers
		private void _timer_Elapsed(object sender)
		{
			var cnt = _counter.Value;
			var idx = _bucketIndex.Value;

			_buckets[idx].Set(cnt);

			if (_bucketIndex.Increment() >= _buckets.Length)
			{
				_bucketIndex.Reset();
			}

			if (_bucketCount < _buckets.Length)
			{
				_bucketCount.Increment();
			}

			// Once the ring is full, _bucketIndex points at the oldest snapshot, which lies
			// Length-1 intervals before the newest: 7 × 250 ms = 1.75 s for 8 buckets. Before
			// that, the first slot serves as the baseline.
			var realIndex = _bucketCount.Value == _buckets.Length ? _bucketIndex.Value : 0;

			double count = cnt - _buckets[realIndex].Value;

			// Until the ring fills it divides by the full window length, so the rate reads
			// low, e.g. 100 counts after 0.5 s of a 2 s window reads 50/s.
			count /= _bucketCount.Value == _buckets.Length && _buckets.Length > 1
				? (_buckets.Length - 1) * MeasurementIntervalMs / 1000.0
				: BufferLengthInSeconds;
			_packetsPerSecond.Set(count);
			// SamplesIncluded reports this floored rate.
			_averageOf.Set((int)Math.Floor(count));
		}
		#endregion

		#region Interprocess methods

		public void Increment()
		{
            _counter.Increment();
		}

		public void Reset()
		{
		    _timer.Change(Timeout.Infinite, Timeout.Infinite);

            // The timer is paused and the clear is repeated, at most 10 times, while Increment
            // calls from other threads keep the total nonzero. If the total is already 0, nothing
            // is cleared.
            int tries = 10;
			while (_counter.Value != 0 && --tries >= 0)
			{
				_counter.Reset();
                _packetsPerSecond.Reset();
                _averageOf.Reset();
                _bucketIndex.Reset();
                _bucketCount.Reset();
                _averageOf.Reset();
            }
            _timer.Change(MeasurementIntervalMs, MeasurementIntervalMs);
		}

        public void Dispose()
        {
            _timer.Dispose();
        }
        #endregion

        #region Diagnostics

        public AtomicDouble PacketsPerSecond => _packetsPerSecond;

		public int SamplesIncluded => _averageOf.Value;
		public double BufferedLengthInSeconds => (_bucketCount.Value == _buckets.Length) ? BufferLengthInSeconds : (MeasurementIntervalMs * _bucketCount.Value / 1000.0);
		public int BufferLengthInSeconds { get; }
        public int MeasurementIntervalMs { get; }
		#endregion

		#region Interpretables
		public override string ToString()
		{
			return $"{PacketsPerSecond:0.000} [p/s] (samples: {SamplesIncluded} - length: {BufferedLengthInSeconds:0.00} [S])";
		}
		#endregion
	}
}
