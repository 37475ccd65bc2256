/*
 * Memory access flags; ReadWrite and Code combine the single bits.
 */
using System;

namespace DalteVo.Firmware.LibFiles.Data.LayoutDescription
{
	[Flags]
	public enum Access
	{
		Executable = 0b0001,
		Write = 0b0010,
		Read = 0b0100,

		ReadOnly = Read,
		ReadWrite = Write | Read,
		Code = Executable | Read
	}
}
