/*
 * Holds a text line from the inverter as a response that is always valid and prints with a "DEBUG:
 * " prefix.
 */
using DalteVo.Firmware.LibFiles.Data;


using BelnoRo.Core.Data;
using BelnoRo.Core.Logging;
using BelnoRo.Devices.Inverters.Versions.V4.Responses.Native;
using BelnoRo.Core.Devices;
using static BelnoRo.Core.Utils;
    

namespace BelnoRo.Devices.Inverters.Versions.V4.Responses
{
	public class DischargeDebugLine : InverterResponse, IDischargerDebugLine
	{
		/// <summary>
		/// The message is stored unchanged; the logger argument is not read here.
		/// </summary>
		public static DischargeDebugLine ParseInverterResponse(ILogger logger, string message)
		{
			DischargeDebugLine response = new DischargeDebugLine();
			response.Message = message;
			return response;
		}

		public override string ToString()
		{
			return Format("DEBUG: {0}", Message);
		}

		public string Message { get; private set; }

		public override bool Valid { get; } = true;
	}
}
