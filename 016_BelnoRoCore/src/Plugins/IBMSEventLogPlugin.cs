/*
 * Extends a BMS plugin with reading and translating the event log and with running commands listed
 * in SupportedCommands. Command results come back through a callback that gets the sender, the BMS
 * response and a ResultInformation. An overload takes a password, and IsPasswordProtectedCommand
 * answers per command and vendor and product ID.
 */
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using System;
using System.Windows.Forms;

namespace BelnoRo.Core.Plugins
{
	public interface IBMSEventLogPlugin : IBMSPlugin
	{
		bool ReadBMSEventLog(BMSPlugin.SaveBMSEventLog callback);

		bool DoCommand(Plugins.BmsCommand command, Action<object, IBMSResponse, ResultInformation> callback);

		bool DoCommand(Plugins.BmsCommand command, string password, Action<object, IBMSResponse, ResultInformation> callback);

		bool IsPasswordProtectedCommand(BmsCommand command, ushort vid, ushort pid);

		/// <summary>
		/// Check for the master password server.
		/// </summary>
		/// <returns>True if the server is availible.</returns>
		bool HasMasterPassword(ushort vid, ushort pid, string jalmetecPassword, out string seed);


		BmsCommand[] SupportedCommands { get; }

		bool TranslateBMSEventLog(BMSEventLogData data);

		string[] EventLogColumnHeaders { get; }
	}
}
