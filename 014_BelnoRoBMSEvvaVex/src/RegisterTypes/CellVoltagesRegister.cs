using System;
using System.Linq;
using BelnoRo.Core.Plugins;
using BelnoRo.BMS.EvvaVex.RegisterSets;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// Register type for reading out cell voltages.
	/// </summary>
	[Serializable]
	public class CellVoltagesRegister : ByteArrayRegister
	{
		#region Private Const Fields
		private const int MaximumVoltage = 120;
		#endregion

		#region Constructor
		/// <summary>
		/// Constructor that sets the register value. 
		/// </summary>
		/// <param name="dev">BMS this register belongs to.</param>
		/// <param name="reg">Register.</param>
		/// <param name="mode">Read mode.</param>
		/// <param name="name">Register name.</param>
		public CellVoltagesRegister(EvvaVex dev, Registers reg, ReadMode mode, string name)
			: base(dev, reg, mode, name)
		{
			
		}
		#endregion
		
		#region Public Properties	
		/// <summary>
		/// Gets the cell voltages.
		/// </summary>
		public ushort[] Voltages
		{
			get
			{
				// Each cell takes two bytes, so a value of n bytes gives n / 2 readings. An empty
				// value gives an empty array.
				var voltages = new ushort[Value.Length / 2];

				for (var i = 0; i < Value.Length; i += 2)
				{
					// BitConverter reads in the machine's byte order, which is little-endian on
					// Windows x86 and x64. For example, the bytes 0x10, 0x0E become 0x0E10, which
					// is 3600.
					voltages[i / 2] = BitConverter.ToUInt16(Value, i);
				}

				return voltages;
			}
		}

		#endregion

		#region Public method
		/// <summary>
		/// Converts the value of this object to its equivalent string representation.
		/// </summary>
		/// <returns>Value as string.</returns>
		public override string ToString()
		{
			// Raw readings are in millivolts, so dividing by 1000.0 gives volts with three
			// decimals. For example, 3600 prints as "3.600 [V]", and cells are joined with " - ".
			return string.Join(" - ", Voltages.Select(v => (v / 1000.0).ToString("0.000") + " [V]"));
		}
		#endregion
	}
}
