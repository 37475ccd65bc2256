/*
 * Flags naming the subsystem a log message comes from. Each value is its own bit starting at 1, so
 * several can be OR-ed into one mask.
 */
using System;

namespace BelnoRo.Core.Logging
{
	[Flags]
	public enum Source
	{
		Global = 1,

		ObjectPool = 1 << 1,

		WebInterface = 1 << 2,

		PluginManager = 1 << 3,

		DeviceManager = 1 << 4,

		Filter = 1 << 5,

		BMSPlugin = 1 << 6,

		OutputPlugin = 1 << 7,

		MeasurementData = 1 << 8,

		Database = 1 << 9,

		Settings = 1 << 10,

		GUI = 1 << 11,

		Authentication = 1 << 12,

		Commands = 1 << 13,

		BootloaderCommunication = 1 << 14,

		StateProcess = 1 << 15,

		BMSCommunication = 1 << 16,

		InverterCommunication = 1 << 17,

        CloudStorage = 1 << 18,

        CableUnlocker = 1 << 19,

		/// <summary>
		/// Maximum is CableUnlocker's value plus one, 524289.
		/// </summary>
		Maximum = CableUnlocker + 1
	}

}
