using System;
using System.Collections.Concurrent;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Performance;

namespace BelnoRo.Core.Data.Queue
{
    /// <summary>
    /// Packet queue for the Universal Logger's Data Manager analog and digital data handling.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class OrderedObjectQueue<T> where T : IOrderedObject
    {
        #region Constructor and finallizers

        /// <summary>
        /// Constructor for the packet queue
        /// </summary>
        /// <param name="maxBacklog">Maximum number of packets processed whether all packets of the sequence are available or not.</param>
        /// <param name="maxValue">Maximum value of the index, i.e. frame number is modulo 256 (8 bit) so 255 or 256 bits (-1)</param>
        /// <param name="processCallback">Process callback for retrieved packets of the sequence</param>
        /// <param name="repeatedCallback">Repeated callback for consecutive packets of the sequence</param>
        /// <param name="droppedCallback">Dropped callback for out-of-order packets of the sequence</param>
        public OrderedObjectQueue(int maxBacklog, int maxValue, Action<T, bool> processCallback, Action<T> repeatedCallback = null, Action<T> droppedCallback = null)
        {
            _maxPacketBacklog = maxBacklog;
            // Half the index range is the look-ahead window. With maxValue 255 it is 128, so
            // frames up to 127 ahead of the expected one are accepted.
            _maxTopSpacing = (maxValue + 1) / 2;
            _maxValue = maxValue;
            _process = processCallback ?? throw new ArgumentNullException(nameof(processCallback));

            if (repeatedCallback == null)
            {
                repeatedCallback = p => { };
            }

            _repeat = repeatedCallback;

            if (droppedCallback == null)
            {
                droppedCallback = p => { };
            }

            _drop = droppedCallback;
        }

        #endregion

        #region Private members

        private readonly int _maxPacketBacklog;
        private readonly int _maxValue;
        private readonly int _maxTopSpacing;

        private readonly Action<T, bool> _process;
        private readonly Action<T> _repeat;
        private readonly Action<T> _drop;

        private readonly ConcurrentDictionary<int, T> _dataQueue = new ConcurrentDictionary<int, T>();
        private readonly AtomicBool _initialized = new AtomicBool();
        private readonly AtomicInt _expectedPacketCounter = new AtomicInt();
        private readonly AtomicInt _maxPacketCounter = new AtomicInt();

        private readonly OrderedObjectQueueStatistics _statistics = new OrderedObjectQueueStatistics("Analog Data Queue", 2);

        #endregion
        
        /// <summary>
        /// Pass the packet to the queue. If the queue has enough data, it can pass on the packet(s) on.
        /// If the queue has not enough data, it will store the packet and waits for the next packets to arrive.
        /// The queue will start processing packets even if all previous packets have not been handled. (To prevent congestion.)
        /// </summary>
        /// <param name="packet">Packet to be queued</param>
        public void Add(T packet)
        {
            _statistics.InputAdded();

            int frameNumber = packet.OrderCounter;

            // Ensure the frameNumber is within the expected order even if it is modulo'ed
            if (frameNumber < _expectedPacketCounter)
            {
                // A counter below the expected one is taken as wrapped. E.g. expected 250 and
                // received 3 with maxValue 255 becomes 259.
                frameNumber += _maxValue + 1;
            }

            // Obtain the first frame number if not done so
            if (!_initialized.Set())
            {
                // Only the first packet after construction or Reset seeds the expected counter.
                _expectedPacketCounter.Set(frameNumber);
            }

            // What is the maximum number we also accept as a valid frame (prevents wrapping round errors)
            int maximumFrameNumber = _expectedPacketCounter + _maxTopSpacing;

            // Track the maximum packet counter
            if (frameNumber < maximumFrameNumber)
            {
                // A second packet with the same frame replaces the stored one, and the replaced
                // packet goes to the repeated callback.
                _dataQueue.AddOrUpdate(frameNumber, idx =>
                {
                    _statistics.InputQueued();
                    return packet;
                }, (idx, pref) =>
                {
                    _statistics.InputRepeated();
                    _repeat(pref);
                    return packet;
                });

                // Store the highest index we know so far
                int maximum = Math.Min(maximumFrameNumber, _maxPacketCounter);
                // The known maximum is first clamped to the window, then raised to this frame if
                // the frame is higher.
                maximum = Math.Max(frameNumber, maximum);
                _maxPacketCounter.Set(maximum);
            }
            else
            {
                // Report the data dropped and exit
                _statistics.InputDropped();
                // Frames beyond the window go only to the dropped callback and are never queued.
                _drop(packet);
                return;
            }

            // Position at front of queue?
            bool frameIsExpected = _expectedPacketCounter == frameNumber;

            // Process at least these number of packets
            bool processQueue = _dataQueue.Count >= _maxPacketBacklog;

            // An out-of-order frame waits until the gap fills or the queue reaches maxBacklog
            // entries.
            if (!frameIsExpected && !processQueue)
            {
                _statistics.InputReordering();
                return;
            }

            // Try to return the packets in proper order (if this number will not construct a valid sequence, simply pass on the packets)
            for (int idx = _expectedPacketCounter; idx <= _maxPacketCounter && _dataQueue.Count > 0; ++idx)
            {
                // When the backlog forces processing, gaps are counted as lost and skipped.
                // Otherwise processing stops at the first gap.
                bool found = _dataQueue.TryRemove(idx, out packet);

                // Check if this data is sequential
                if (processQueue && !found)
                {
                    _statistics.InputLost();
                    continue;
                }
                else if (!found)
                {
                    break;
                }

                // The bool passed to the callback tells it whether the packet was released by
                // backlog pressure rather than in sequence.
                _statistics.InputDequeue();

                // Send the data to the callback (can be the next or a later sample)
                _process(packet, processQueue);
                _statistics.InputProcessed();

                // Takes into account that 255 can be problematic
                _expectedPacketCounter.Set(packet.OrderCounter + 1);

                // Past the wrap the remaining keys move back into the raw index range
                if (idx > _maxValue)
                {
                    RebaseWrapped();
                    idx -= _maxValue + 1;
                }
            }
        }

        /// <summary>
        /// Moves queued keys beyond the index range and the maximum counter back by one cycle
        /// </summary>
        private void RebaseWrapped()
        {
            int offset = _maxValue + 1;
            foreach (int key in _dataQueue.Keys)
            {
                if (key > _maxValue && _dataQueue.TryRemove(key, out T item))
                {
                    _dataQueue[key - offset] = item;
                }
            }

            _maxPacketCounter.Set(_maxPacketCounter - offset);
        }

        /// <summary>
        /// Flushes all packets still in the queue to the given callback
        /// </summary>
        /// <param name="flush">Callback that handles all remaining packets in the queue</param>
        public void Flush(Action<T> flush)
        {
            // Unlike Add, gaps never stop a flush; missing indices are counted as lost and
            // skipped.
            for (int idx = _expectedPacketCounter; idx <= _maxPacketCounter && _dataQueue.Count > 0; ++idx)
            {
                bool found = _dataQueue.TryRemove(idx, out T packet);

                if (!found)
                {
                    _statistics.InputLost();
                    continue;
                }

                _statistics.InputDequeue();

                // Report the data flushed
                flush(packet);
                _statistics.InputFlushed();

                // Takes into account that 255 can be problematic
                _expectedPacketCounter.Set(packet.OrderCounter + 1);
            }
        }

        /// <summary>
        /// Resets the internal statistics and state
        /// </summary>
        public void Reset()
        {
            // The initialized flag is cleared too, so the next Add seeds the expected counter
            // again.
            _expectedPacketCounter.Reset();
            _maxPacketCounter.Reset();

            _initialized.Reset();

            _statistics.Reset();
            _dataQueue.Clear();
        }

        /// <summary>
        /// Number of packets added in the queue
        /// </summary>
        public int Count => _dataQueue.Count;

        /// <summary>
        /// The number the packet queue is expecting
        /// </summary>
        public int ExpectedCounter => _expectedPacketCounter;

        /// <summary>
        /// The maximum number the packet queue has been so far with the exception of 260 (Wrap-round)
        /// </summary>
        public int MaximumCounter => _maxPacketCounter;

        /// <summary>
        /// Total number of added packets
        /// </summary>
        public uint Added => (uint)_statistics.AddedInputItems;

        /// <summary>
        /// Total number of added packets to the list
        /// </summary>
        public uint Queued => (uint)_statistics.QueuedInputItems;

        /// <summary>
        /// Total number of packets that are out of sequence
        /// </summary>
        public uint Reordered => (uint)_statistics.ReorderingInputItems;

        /// <summary>
        /// Total number of packets returned the callback function
        /// </summary>
        public long Processed => (long)_statistics.ProcessedInputItems;

        /// <summary>
        /// Total number of packets already exists
        /// </summary>
        public uint Repeated => (uint)_statistics.RepeatedInputItems;

        /// <summary>
        /// Total number of packets dropped because they were either beyond the log buffer or a packet of the same framenr exists
        /// </summary>
        public uint Dropped => (uint)_statistics.DroppedInputItems;

        /// <summary>
        /// Total number of packets missing in the sequence
        /// </summary>
        public uint Lost => (uint)_statistics.LostInputItems;

        /// <summary>
        /// Total number of packets still in the queue
        /// </summary>
        public uint Flushed => (uint)_statistics.FlushedInputItems;

        /// <summary>
        /// Statistics that are gathered by this queue.
        /// </summary>
        public OrderedObjectQueueStatistics Statistics => _statistics;

        /// <summary>
        /// Retrieve a string that contains the main internal statistics
        /// </summary>
        /// <returns>String with statistics</returns>
        public override string ToString()
        {
            return $"queue-stats (count: {_dataQueue.Count} - added: {Added} - queued: {Queued} - processed: {Processed} - dropped: {Dropped} - repeated: {Repeated} - lost: {Lost} - flushed: {Flushed})";
        }
    }
}
