/*
 * Holds the per-channel bus settings for BMS traffic and picks the framer from SoftwareExtension.
 * BMSTransaction and BMSResponse read Framer to shape outgoing bytes, expected read lengths and
 * replies, so one extension mode governs both directions.
 */
using BelnoRo.Core.Devices.Channels.BMS.Framers;

namespace BelnoRo.Core.Devices.Channels.BMS
{
	public partial class BMSChannelConfiguration
	{
		/// <summary>
		/// I2C with repeated start, the Smart Battery bus read.
		/// </summary>
		public const BMSModeRegister DefaultModeRegister = BMSModeRegister.I2CUseRestart;

		public BMSModeRegister Mode { get; set; }
		public byte Address { get; set; }
		/// <summary>
		/// Shifts the address one bit left into the address byte, e.g. Address 0x10 gives 0x20. The
		/// byte cast drops the top bit of addresses from 0x80 up.
		/// </summary>
		public byte BusAddress => (byte)(Address << 1);
		public byte InternalNackRetryCount { get; set; }
		public bool WriteThrough { get; set; }
		public uint Baudrate { get; set; } = 9600;
		public byte StopBits { get; set; } = 1;
		public byte Timeout5MS { get; set; } = 1;
		public BMSExtensionMode SoftwareExtension { get; set; }

		public IFramer Framer
		{
			// Builds a new framer on every read. Custom returns CustomFramer as set, which may be
			// null, and any mode not listed throws NotSupportedException.
			get
			{
				switch (SoftwareExtension)
				{
					case BMSExtensionMode.Default:
						return new I2CFramer(this);
					case BMSExtensionMode.Sbs:
					case BMSExtensionMode.Full16Bit:
					case BMSExtensionMode.LorlarixCan:
					case BMSExtensionMode.Legacy:
					case BMSExtensionMode.Mode2:
						return new SbsFramer(this);
					case BMSExtensionMode.SbsWithPec:
						return new SbsPecFramer(this);
					case BMSExtensionMode.Custom:
						return CustomFramer;
					default:
						throw new System.NotSupportedException($"Software extension not found: {SoftwareExtension}");
				}

			}
		}

		public IFramer CustomFramer { get; set; }
		public bool DebugTransactions { get; set; }
	}
}
