/*
 * Defines a converter data register as a byte-array register, casting its data-register id to the
 * general register enum.
 */
using BelnoRo.Core.Devices.Channels.BMS;
namespace BelnoRo.CableUnlocker.RegisterTypes.ConverterRegisters {
	public class DataRegister : ByteArrayRegister {
		internal DataRegister(IParentDevice dev, RegisterSets.DataRegisters reg ) : base(dev, (RegisterSets.Registers)reg) { }


		/// <summary>
		/// length of the register
		/// </summary>
		public override byte Length {
			get {  
				// Every data register reports a length of 16, whichever register id it was built
				// with.
				return 16;
			}
		}
	}
}
