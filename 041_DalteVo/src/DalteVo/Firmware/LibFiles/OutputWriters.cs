using System;
using DalteVo.Firmware.LibFiles.Data;
using DalteVo.Firmware.LibFiles.Writers;

namespace DalteVo.Firmware.LibFiles
{
	/// <summary>
	/// The writer of a bootloader's firmware update method.
	/// </summary>
	public static class OutputWriters
	{
		public static IOutputWriter GetWriter(BlockCipherMode mode)
		{
			switch (mode)
			{
				case BlockCipherMode.SecBlTeab:
					return new XteaWriter();
				default:
					throw new NotSupportedException("No output writer for " + mode);
			}
		}
	}
}
