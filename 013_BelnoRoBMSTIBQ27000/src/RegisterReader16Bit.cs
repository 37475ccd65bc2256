/*
 * Reads one 16-bit value as two single-byte reads over the channel, first at the given high-byte
 * address and then at the address below it. A failed read is retried before the whole readout is
 * given up. OnResultData is raised once with the combined bytes, or with null data on failure.
 * SetChannel must run before StartReadoutOfRegisterSet. All progress lives in fields, so a new
 * start resets any pending readout.
 */
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelnoRo.BMS.TI_BQ27000
{
     class RegisterReader16Bit
     {
          public delegate void ResultData(IBMSResponse resp, byte dataStartAddr, byte[] data);

          private byte _address;
          private byte _hihByteAddr;
          private IBMSResponse _hiResponse;
          private IBMSResponse _lowResponse;
          private bool _increment;
          private int _decrement;
          /// <summary>
          /// Retry budget for each byte, restored after every successful reply.
          /// </summary>
          private const int RegisterRetries = 50;
          private int _tries;
          private TransactionState _curState;
          private IBMSChannel _channel;
          private List<byte[]> _bytes = new List<byte[]>();
          private enum TransactionState {
               Ready,
               HighByte,
               LowByte
          }

          public BMSModeRegister CommunicationMode { get; set; }

          public event ResultData OnResultData;

          public void SetChannel(IBMSChannel channel) {
               _channel = channel;
          }

          public bool StartReadoutOfRegisterSet(byte hihByteAddr) {
               _hihByteAddr = hihByteAddr;
               _address = hihByteAddr;
               _curState = TransactionState.HighByte;
               _increment = false;
               _tries = RegisterRetries;
               _bytes.Clear();
               return ReadRegister();
          }

          /// <summary>
          /// Returns only whether the request could be issued; the reply arrives later in
          /// BMSResultReceived.
          /// </summary>
          bool ReadRegister() {
               return _channel.BMSRead(BQ27000.ChannelConfig, _address, (byte) 1, BMSResultReceived);
          }

          private void BMSResultReceived(object sender, IBMSResponse response) {
               bool retried;

               if (!response.Success) {
                    // Pre-decrement from 50 allows 50 retries, or 51 attempts in all; a retry that
                    // cannot be issued also ends the readout.
                    retried = --_tries >= 0;
                    if (retried)
                         retried &= ReadRegister();
                    if (retried) return;
                    _channel.LogWarning(Source.BMSCommunication, $"TI_BQ27000 readout failed with: {response}");
                    // Failure is reported against the high-byte address with null data.
                    OnResultData?.Invoke(response, _hihByteAddr, null);
                    return;
               }
               // Resetting here gives the low byte its own full budget.
               _tries = RegisterRetries;
               switch (_curState) {
                    case TransactionState.HighByte:
                         _curState = TransactionState.LowByte;
                         // The low byte sits one address below, e.g. 0x07 then 0x06.
                         _address = (byte)(_hihByteAddr - 1);
                         _hiResponse = response;
                         if (!ReadRegister()) {
                              OnResultData?.Invoke(response, _hihByteAddr, null);
                         }
                         break;
                    case TransactionState.LowByte:
                         // High data comes first, then low data. When not incrementing, the buffer
                         // is reversed and the start address lowered, so high [H] at 0x07 and low
                         // [L] at 0x06 give [L, H] starting at 0x06.
                         byte[] buf = _hiResponse.Data.Concat(response.Data).ToArray();
                         byte dauaStartAddr = _hihByteAddr;
                         if (!_increment) {
                              dauaStartAddr--;
                              buf = Enumerable.Reverse(buf).ToArray();
                         }
                         _curState = TransactionState.Ready;
                         OnResultData?.Invoke(response, dauaStartAddr, buf);
                         break;
                    // A reply arriving in Ready, before a start or after completion, throws.
                    case TransactionState.Ready:
                    default: throw new ArgumentOutOfRangeException();
               }
          }
     }
}
