/*
 * Battery chemistry kinds, each with the name XmlEnum gives it in XML serialization.
 */
using System.Xml.Serialization;

namespace BelnoRo.Core.Logic
{
	public enum BatteryChemistry
	{
		[XmlEnum(Name = "UNKOWN")]
		Unknown,

		/// <summary>
		/// LiIon Batteries
		/// </summary>
		[XmlEnum(Name = "LITION")]
		LiIon,
	}
}
