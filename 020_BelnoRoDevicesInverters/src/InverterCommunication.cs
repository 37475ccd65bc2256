using System;
using System.Linq;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Communication;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Drivers;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;

namespace BelnoRo.Devices.Inverters
{
	/// <summary>
	/// Class InverterCommunication.
	/// </summary>
	/// <seealso cref="BelnoRo.Core.Communication.TransactionManager{InverterResponse, IInverterComm, InverterTransaction, BaseInverterTransaction}" />
	public class InverterCommunication : TransactionManager<InverterResponse, IInverterComm, InverterTransaction, BaseInverterTransaction>
	{
		/// <summary>
		/// Packet ids are a single byte, so only 256 distinct ids exist and they repeat over a long
		/// session.
		/// </summary>
		private readonly AtomicByte _packetCounter = new AtomicByte();
		/// <summary>
		/// Keeps the last sent command so a dropped packet can still be logged against it after the
		/// transaction has gone.
		/// </summary>
		private readonly AtomicObject<string> _lastCommand = new AtomicObject<string>();

		/// <summary>
		/// Initializes a new instance of the <see cref="InverterCommunication" /> class.
		/// </summary>
		/// <param name="retryCount">The retry count.</param>
		/// <param name="timeoutTime">The timeout time.</param>
		/// <param name="comm">The comm.</param>
		public InverterCommunication(int retryCount, int timeoutTime, IInverterComm comm) : base(retryCount, timeoutTime, 10, comm, Source.InverterCommunication) { }

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string command, bool allowedToLog)
		{
			try
			{
				// Any exception from building or queueing the transaction becomes a false return
				// instead of reaching the caller.
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), command, allowedToLog));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string command, Action<object, IDischargerStatus> callback)
		{
			return SendCommand(command, true, callback);
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string command, bool allowedToLog, Action<object, IDischargerStatus> callback)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), command, allowedToLog, callback));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string command, Action<object, IDischargerBootloader> callback)
		{
			return SendCommand(command, true, callback);
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string command, bool allowedToLog, Action<object, IDischargerBootloader> callback)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), command, allowedToLog, callback));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Send command to the inverter.
		/// </summary>
		/// <param name="cmd">The command to send.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(string cmd)
		{
			// This text goes through the raw byte overload, so it gets no callback and is not
			// retried.
			return SendCommand(Encoding.ASCII.GetBytes(cmd));
		}

		/// <summary>
		/// Send command to the inverter.
		/// </summary>
		/// <param name="data">The data to send.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(byte[] data)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), data));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(byte[] data, Action<object, IDischargerBootloader> callback)
		{
			return SendCommand(data, true, callback);
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="message">The message.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		internal bool SendCommand(string message, bool allowedToLog, ICallback callback)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), message, allowedToLog, callback));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		internal bool SendCommand(byte[] data, bool allowedToLog, ICallback callback)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), data, allowedToLog, callback));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Sends the command.
		/// </summary>
		/// <param name="data">The data.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns><c>true</c> if the command was queued, <c>false</c> otherwise.</returns>
		public bool SendCommand(byte[] data, bool allowedToLog, Action<object, IDischargerBootloader> callback)
		{
			try
			{
				Enqueue(InverterTransaction.Create(_packetCounter.Increment(), data, allowedToLog, callback));
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Determines if the specified response is a valid response to the transaction.
		/// </summary>
		/// <param name="trans">The transaction to look at the response for.</param>
		/// <param name="response">The response to look at validity for.</param>
		/// <param name="debugPrint">if set to <c>true</c> [debug print].</param>
		/// <param name="mustRetry">if set to <c>true</c> [must retry].</param>
		/// <returns><c>true</c> if the response is valid, <c>false</c> otherwise.</returns>
		protected override bool IsValidResponse(InverterTransaction trans, InverterResponse response, out bool debugPrint, out bool mustRetry)
		{
			// Every response is debug-printed and marked for retry, whatever its validity; only
			// the Valid flag decides acceptance.
			debugPrint = true;
			mustRetry = true;
			// Responses to a null transaction or to one not allowed to log never reach the
			// response event.
			if (trans?.AllowedToLog == true)
				Iface.OnInverterResponseReceived(response);
			return response.Valid;
		}

		/// <summary>
		/// Implements the strategy to process the current (or next) transaction.  If this function is called with the
		/// <code>CurrentTransaction</code> being null, this function is responsible to find the next transaction to run
		/// and, if assigned,
		/// assign it to the <code>CurrentTransaction</code> object and initiating to send it.
		/// </summary>
		/// <param name="trans">The transaction to look at.</param>
		/// <returns><c>true</c> if the command was sent, <c>false</c> otherwise.</returns>
		protected override bool DoCurrentTransaction(InverterTransaction trans)
		{
			if (trans.AllowedToLog)
				Iface.OnInverterCommandSend(trans.ToString());
			// Set before sending, so the cache holds the command even when the send fails.
			_lastCommand.Set(trans.Command);
			return Iface.SendInverterCommand(trans);
		}

		/// <summary>
		/// This function is called to send a failed transaction response to the current transaction.  This is called to clear the
		/// interface hook of a
		/// conversation that will not finish.
		/// </summary>
		/// <param name="trans">The transaction to send a dummy response on.</param>
		/// <param name="abort">if set to <c>true</c> the operation will be aborted.</param>
		protected override void TrySendFailedResponse(InverterTransaction trans, bool abort)
		{
			// The abort flag is not used; the transaction's callback always gets a null response.
			trans.TrySendNoResponse(this);
		}

		/// <summary>
		/// Initiates the response to the current transaction (and possibly next, if already available.)
		/// </summary>
		/// <param name="trans">The transaction this status responds to.</param>
		/// <param name="response">The response.</param>
		protected override void TrySendResponse(InverterTransaction trans, InverterResponse response)
		{
			// A response with no matching transaction is ignored here.
			trans?.TrySendResponse(response, this);
		}

		/// <summary>
		/// This is called if an asynchronous message has been received.
		/// </summary>
		/// <param name="trans">The transaction.</param>
		/// <param name="eventResponse">The response from the interface.</param>
		protected override void TrySendAsyncMessage(InverterTransaction trans, InverterResponse eventResponse)
		{
			// Async messages are forwarded regardless of any transaction.
			Iface.OnAsyncInverterMessageReceived(eventResponse);
		}

		/// <summary>
		/// Drops the request.
		/// </summary>
		public void DropRequest()
		{
			// The waiting callback gets its null response first; then every queued transaction is
			// cleared, and those queued ones are not called back.
			SendFailedResponse(true);
			Reset(t => true);
		}

		/// <summary>
		/// Determines whether the specified packet is sanit.
		/// </summary>
		/// <param name="packet">The packet.</param>
		/// <param name="nullIsValid">if set to <c>true</c> [null is valid].</param>
		/// <returns><c>true</c> if the specified packet is sanit; otherwise, <c>false</c>.</returns>
		public bool IsSanit(InverterDataPacket packet, bool nullIsValid = false)
		{
			// A response is accepted only when its id matches the current transaction, or when
			// nothing is pending and nullIsValid is set. Async packets always pass. Any other
			// classification is dropped.
			bool isSanit = false;
			if (packet.Classification == DischargerCommType.Response)
				isSanit = (CurrentTransaction == null && nullIsValid) || (CurrentTransaction != null && CurrentTransaction.PacketID == packet.PacketID);
			else if (packet.Classification == DischargerCommType.AsyncStatus)
				return true;

			if (isSanit)
				return true;

			// With no current transaction, the cached last command is logged instead, marked
			// "cached".
			var cmdString = CurrentTransaction?.Command.Trim('\r', '\n');
			if (string.IsNullOrWhiteSpace(cmdString))
				cmdString = "cached: (" + _lastCommand.Value?.Trim('\r', '\n') + ")";

			// Trailing CR and NUL are trimmed. If control characters remain, the packet is logged
			// as colon-separated hex instead of text.
			var respString = Encoding.ASCII.GetString(packet.Data).Trim('\r', '\0');
			if (respString.Any(c => c < 32))
				respString = Utils.ToAsciiArray(packet.Data, ":", "X2");
			// Dropped packets are only logged as warnings; nothing is retried or handed to a
			// callback.
			Iface.LogWarning(Source.InverterCommunication, $"Dropped inverter packet {packet.PacketID} because we expected {CurrentTransaction?.PacketID.ToString() ?? "no communication"}" + "\r\n\tcommand:  " + cmdString + "\r\n\tresponse: " + respString);

			return false;
		}

		/// <summary>
		/// Gets the parent device if the interface is an IDevice as well.
		/// </summary>
		/// <value>The device.</value>
		public IDevice Device => Iface as IDevice;
	}
}
