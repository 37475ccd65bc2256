using System;
using System.Text;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Inverters;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters.Callbacks;

namespace BelnoRo.Devices.Inverters
{
	/// <summary>
	/// Class InverterTransaction.
	/// Inherits from the <see cref="BelnoRo.Core.Devices.Inverters.BaseInverterTransaction" />
	/// Implements the <see cref="BelnoRo.Devices.Inverters.IInverterTransaction" />
	/// </summary>
	/// <seealso cref="BelnoRo.Core.Devices.Inverters.BaseInverterTransaction" />
	/// <seealso cref="BelnoRo.Devices.Inverters.IInverterTransaction" />
	public class InverterTransaction : BaseInverterTransaction, IInverterTransaction
	{
		private readonly ICallback _callback;

		/// <summary>
		/// Raw byte packets are never retried, are always logged and have no callback.
		/// </summary>
		private InverterTransaction(byte id, byte[] data) : this(id, data, true, null)
		{
			MustRetry = false;
		}

		/// <summary>
		/// Holds the latest response, or null after a no-response, for the stats string.
		/// </summary>
		private readonly AtomicObject<InverterResponse> _lastResponse = new AtomicObject<InverterResponse>();

		private InverterTransaction(byte id, string command, bool allowedToLog, ICallback callback) : base(id)
		{
			PacketID = id;
			_callback = callback;
			Command = command;
			AllowedToLog = allowedToLog;
			// ASCII encoding sends characters outside ASCII as '?', so commands must be plain
			// ASCII.
			Data = Encoding.ASCII.GetBytes(command);
		}

		private InverterTransaction(byte id, byte[] data, bool allowedToLog, ICallback callback) : base(id)
		{
			PacketID = id;
			_callback = callback;
			// For binary packets, Command holds a readable length and hex form used in logs and
			// stats, e.g. "3 Bytes (01:02:0A)".
			Command = string.Format("{0} Bytes ({1})", data.Length, Utils.ToAsciiArray(data, ":", "X2"));
			Data = data;
			AllowedToLog = allowedToLog;
		}

		/// <summary>
		/// Gets the command.
		/// </summary>
		/// <value>The command.</value>
		public string Command { get; }

		/// <summary>
		/// Gets the stats string.
		/// </summary>
		/// <value>The stats string.</value>
		public override string StatsString => Command;

		/// <summary>
		/// Gets the last response stats string.
		/// </summary>
		/// <value>The last response stats string.</value>
		public override string LastResponseStatsString => _lastResponse.Value?.ToString() ?? "<< none >>";

		/// <summary>
		/// Gets the data.
		/// </summary>
		/// <value>The data.</value>
		public byte[] Data { get; }

		/// <summary>
		/// Gets the identifier.
		/// </summary>
		/// <value>The identifier.</value>
		public byte PacketID { get; }

		/// <summary>
		/// Tries to send a response to the specified response.
		/// </summary>
		/// <param name="response">The response.</param>
		/// <param name="iface">The interface used to send a response and log information.</param>
		public void TrySendResponse(InverterResponse response, InverterCommunication iface)
		{
			// Stored before the callback runs, so stats show the response even if the callback
			// throws.
			_lastResponse.Set(response);
			try
			{
				// Callback exceptions are caught and logged at debug level, so one failing handler
				// cannot break the transaction loop.
				if (_callback != null)
					_callback.Invoke(this, response);
				else
				{
					if (AllowedToLog) iface.Iface.LogDebug(Source.InverterCommunication, "No callback for inverter call");
				}
			}
			catch (Exception ex)
			{
				iface.Iface.LogDebug(Source.InverterCommunication, "Inverter Response Processing: " + ex.Message);
			}
		}

		/// <summary>
		/// Tries the send failed response.
		/// </summary>
		/// <param name="iface">The interface.</param>
		public void TrySendNoResponse(InverterCommunication iface)
		{
			// A null response tells the callback the conversation ended without an answer.
			TrySendResponse(null, iface);
		}

		/// <summary>
		/// Convert the transaction to string format.
		/// </summary>
		/// <returns>A string for this object.</returns>
		public override string ToString()
		{
			return Utils.Format("Command ({0}): {1}", PacketID, Command);
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, string command, bool allowedToLog)
		{
			return new InverterTransaction(id, command, allowedToLog, null);
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, string command, bool allowedToLog, Action<object, IDischargerStatus> callback)
		{
			// The respondNull flag from the callback is not used by the transaction.
			bool respondNull;
			return new InverterTransaction(id, command, allowedToLog, new StatusCallback(callback, out respondNull));
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, string command, bool allowedToLog, Action<object, IDischargerVersion> callback)
		{
			bool respondNull;
			return new InverterTransaction(id, command, allowedToLog, new VersionCallback(callback, out respondNull));
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, string command, bool allowedToLog, Action<object, IDischargerHardwareInfo> callback)
		{
			bool respondNull;
			return new InverterTransaction(id, command, allowedToLog, new HardwareInfoCallback(callback, out respondNull));
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, string command, bool allowedToLog, Action<object, IDischargerBootloader> callback)
		{
			bool respondNull;
			return new InverterTransaction(id, command, allowedToLog, new BootloaderCallback(callback, out respondNull));
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="data">The data.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, byte[] data)
		{
			return new InverterTransaction(id, data);
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="command">The command.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		internal static InverterTransaction Create(byte id, string command, bool allowedToLog, ICallback callback)
		{
			return new InverterTransaction(id, command, allowedToLog, callback);
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="data">The data.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		internal static InverterTransaction Create(byte id, byte[] data, bool allowedToLog, ICallback callback)
		{
			return new InverterTransaction(id, data, allowedToLog, callback);
		}

		/// <summary>
		/// Creates the specified identifier.
		/// </summary>
		/// <param name="id">The identifier.</param>
		/// <param name="data">The data.</param>
		/// <param name="allowedToLog">if set to <c>true</c> [allowed to log].</param>
		/// <param name="callback">The callback.</param>
		/// <returns>InverterTransaction.</returns>
		public static InverterTransaction Create(byte id, byte[] data, bool allowedToLog, Action<object, IDischargerBootloader> callback)
		{
			bool respondNull;
			return new InverterTransaction(id, data, allowedToLog, new BootloaderCallback(callback, out respondNull));
		}
	}
}
