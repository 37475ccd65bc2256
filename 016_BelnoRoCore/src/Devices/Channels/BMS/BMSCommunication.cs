/*
 * Queues BMS read, write and write/read transactions for one device and guards use of the device
 * with a single channel holder. A client calls ClaimChannel, then Read, Write or WriteRead, which
 * build a BMSTransaction and enqueue it. The overrides below run a queued transaction on Iface,
 * check the reply against it and hand the result to the transaction's callback. A stopwatch is
 * restarted on every dispatch, release and eviction. This lets ClaimChannel evict a holder that
 * has been idle longer than the channel timeout, and ReleaseChannel gives the channel back.
 */
using System;
using System.Diagnostics;
using System.Threading;
using BelnoRo.Core.Checksums;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;

using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Devices.Channels.BMS
{
    public class BMSCommunication : TransactionManager<
        DataPacket,
        IBmsCommunication,
        BMSTransaction,
        BMSTransaction>
    {
        private const int PerformanceFilterTimeSeconds = 2;

        public BMSCommunication(int retryCount, int timeoutTime, IBmsCommunication device)
            : base(retryCount, timeoutTime, PerformanceFilterTimeSeconds, device, Source.BMSCommunication)
        {
            _timeoutStopwatch.Start();
            // The holder limit is the transaction timeout plus 250 ms, e.g. 1000 gives 1250.
            // Because the stopwatch restarts when a transaction is dispatched, a transaction that
            // runs its full timeout still stays 250 ms under the limit.
            _channelTimeout = timeoutTime + 250;
        }

        /// <summary>
        /// Under _mutex, a holder idle past _channelTimeout is cleared, logged with its last
        /// transaction and packet, and reset. The claim itself then runs outside the lock.
        /// </summary>
        public bool ClaimChannel(Channel channel, IBMSClient plugin)
        {
            lock (_mutex)
            {
                var holderTimedOut = _timeoutStopwatch.ElapsedMilliseconds > _channelTimeout;
                if (holderTimedOut)
                {
                    // Restarting here gives the new holder a full window before it too can be
                    // evicted.
                    _timeoutStopwatch.Restart();
                    var expired = Statistics.Holder.Set(null);
                    if (expired != null)
                    {
                        Iface?.MeasurmentChannels[(int)channel]?.LogWarning(Source.BMSCommunication,
                            $"BMS client {expired} (hash: {expired.GetHashCode()} has stopped communicating\r\n" +
                            $"  switching to: {plugin} (hash: {plugin.GetHashCode()} last transaction of lost client:\r\n" +
                            $"    transaction:   {_lastTransaction.Value}\r\n" +
                            $"    data packet:   {_lastTransaction.Value?.LastDataPacket}\r\n" +
                            $"    bms response:  {_lastTransaction.Value?.LastBmsResponse}");
                    }

                    expired?.ResetState();
                }
            }

            // The claim counts as won only when this Set call gives back null.
            var result = Statistics.Holder.Set(plugin, null);

            // The main plugin is recorded for any IBMSPlugin, whether or not the claim succeeded.
            if (plugin is IBMSPlugin)
            {
                Statistics.MainPlugin.Set(plugin);
            }

            return result == null;
        }

        /// <summary>
        /// Any current holder lets the request through; the caller is not compared with it. A
        /// missing holder throws SemaphoreFullException. Exceptions while creating or enqueueing
        /// become a false return, including the one CreateWrite raises for null data.
        /// </summary>
        public bool Write(Channel channel, BMSChannelConfiguration config, int register, byte[] data, Action<object, IBMSResponse> callback)
        {
            if (Statistics.Holder.Value == null)
            {
                throw new SemaphoreFullException(
                    $"No channel holder for BMS write request: ({channel}.{config.Address:x2}.{register:x2}.{callback.Method})");
            }

            try
            {
                var transaction = BMSTransaction.CreateWrite(channel, config, register, data, callback);
                Enqueue(transaction);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same holder rule and error handling as Write. The length is the payload count, which the
        /// configured framer may enlarge, e.g. SBS adds a count byte and an optional PEC byte.
        /// </summary>
        public bool Read(Channel channel, BMSChannelConfiguration config, int register, int length, Action<object, IBMSResponse> callback)
        {
            if (Statistics.Holder.Value == null)
            {
                throw new SemaphoreFullException(
                    $"No channel holder for BMS read request: ({channel}.{config.Address:x2}.{register:x2}.{callback.Method})");
            }

            try
            {
                var transaction = BMSTransaction.CreateRead(channel, config, register, length, callback);
                Enqueue(transaction);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same rules as Write. The register is stored in the transaction, but DoCurrentTransaction
        /// passes only the framed write data and the read length to Iface.
        /// </summary>
        public bool WriteRead(Channel channel, BMSChannelConfiguration config, int register, byte[] writeData, int readLength, Action<object, IBMSResponse> callback)
        {
            if (Statistics.Holder.Value == null)
            {
                throw new SemaphoreFullException(
                    $"No channel holder for BMS write/read request: ({channel}.{config.Address:x2}.{register:x2}.{callback.Method})");
            }

            try
            {
                var transaction = BMSTransaction.CreateWriteRead(channel, config, register, writeData, readLength, callback);
                Enqueue(transaction);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        protected override bool DoCurrentTransaction(BMSTransaction trans)
        {
            // Restarting on every dispatch keeps an active holder from being evicted.
            // _lastTransaction feeds the eviction warning in ClaimChannel.
            _timeoutStopwatch.Restart();
            _lastTransaction.Set(trans);

            switch (trans.Action)
            {
                case BMSAction.Read:
                    return Iface.BMSRead(trans.Channel, trans.ChannelConfiguration, trans.Register, trans.Length);
                case BMSAction.Write:
                    return Iface.BMSWrite(trans.Channel, trans.ChannelConfiguration, trans.Register, trans.Data);
                case BMSAction.WriteRead:
                    return Iface.BMSWriteRead(trans.Channel, trans.ChannelConfiguration, trans.Data, trans.Readlength);
                // An unknown action reports false without touching the device.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Failure is reported through TrySendNoResponse. A BMSOperationException it rethrows from
        /// the callback is logged here and not propagated.
        /// </summary>
        protected override void TrySendFailedResponse(BMSTransaction trans, bool aborted)
        {
            try
            {
                trans.TrySendNoResponse(this);
            }
            catch (Exception ex)
            {
                Iface.Log(Source.BMSCommunication, ex, $"Failed to send BMS failure notification");
            }
        }

        protected override bool IsValidResponse(BMSTransaction trans, DataPacket response, out bool debugPrint, out bool mustRetry)
        {
            // Device and register NAKs are not marked for debug printing; every other code is.
            debugPrint =
                response.ErrorCode != FailureCode.DeviceNak &&
                response.ErrorCode != FailureCode.RegisterNak;

            // Every rejection asks for a retry.
            mustRetry = true;

            // A reply with no bytes is rejected when the transaction expects data, e.g. a Read
            // with framed Length 5 and nCount 0.
            if (response.nCount <= 0 && trans != null && trans.Length != 0)
            {
                return false;
            }

            // Otherwise the transaction matches action, channel and register. With a null
            // transaction, any non-empty reply passes.
            return trans?.IsValidResponse(ref response) ?? true;
        }

        /// <summary>
        /// If building or delivering the response throws, including a BMSOperationException
        /// rethrown from the callback, TrySendNoResponse is attempted. Errors from both attempts
        /// are logged and none propagate.
        /// </summary>
        protected override void TrySendResponse(BMSTransaction trans, DataPacket response)
        {
            try
            {
                trans.TrySendResponse(ref response, this);
            }
            catch (Exception ex)
            {
                try
                {
                    trans.TrySendNoResponse(this);
                }
                catch (Exception sex)
                {
                    Iface.Log(Source.BMSCommunication, sex, $"Failed to send no response on response exception");
                }

                Iface.Log(Source.BMSCommunication, ex, $"Failed to send BMS response");
            }
        }

        protected override void TrySendAsyncMessage(BMSTransaction trans, DataPacket eventResponse)
        {
        }

        /// <summary>
        /// Time since the last dispatch, release or eviction, compared with _channelTimeout in
        /// ClaimChannel.
        /// </summary>
        private readonly Stopwatch _timeoutStopwatch = new Stopwatch();
        private readonly int _channelTimeout;
        /// <summary>
        /// Serialises only the eviction check in ClaimChannel; the claim and release Set calls run
        /// outside it.
        /// </summary>
        private readonly object _mutex = new object();
        /// <summary>
        /// Last dispatched transaction, kept only for the eviction warning.
        /// </summary>
        private readonly AtomicObject<BMSTransaction> _lastTransaction = new AtomicObject<BMSTransaction>();

        /// <summary>
        /// Asks Holder to clear itself with plugin as the expected holder. Returns true only when
        /// the holder Set gives back is plugin; otherwise it logs the actual holder. The stopwatch
        /// restart happens even when the release fails.
        /// </summary>
        public bool ReleaseChannel(Channel channel, IBMSClient plugin)
        {
            try
            {
                // Restarting keeps the idle stopwatch running from zero, so ClaimChannel can still
                // evict a silent holder once the channel timeout has passed.
                _timeoutStopwatch.Restart();
                var actualPlugin = Statistics.Holder.Set(null, plugin);
                if (!ReferenceEquals(actualPlugin, plugin))
                {
                    Iface?.LogWarning(Source.BMSCommunication, 
                        $"released returned failed for (channel: {Iface.ScannedSerial} {channel}" +
                        $" - client: ({plugin?.GetHashCode()}) {plugin})" +
                        $" while lock is hold by: (({actualPlugin?.GetHashCode()}) {actualPlugin})\r\n" +
                        $"   Probably a Thread.Sleep() was used with time longer than: {_channelTimeout} ms");
                }
                return ReferenceEquals(actualPlugin, plugin);
            }
            catch (NullReferenceException ex)
            {
                // A NullReferenceException here is logged and reported as a failed release.
                Iface.Log(Source.BMSCommunication, ex, "failed to release");
            }

            return false;
        }
    }
}
