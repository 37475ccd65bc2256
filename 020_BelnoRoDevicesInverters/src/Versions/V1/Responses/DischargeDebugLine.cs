/*
 * Wraps one debug line from the inverter as a reply that is always valid, storing the text
 * unchanged and printing it with a "DEBUG: " prefix.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;

namespace BelnoRo.Devices.Inverters.Versions.V1.Responses {
	public class DischargeDebugLine : InverterResponse, IDischargerDebugLine {

		public static DischargeDebugLine ParseInverterResponse(ILogger logger, string message) {
				var debugLine = new DischargeDebugLine {
					Message = message
				};
				return debugLine;
		}

		public string Message { get; private set; }

		public override string ToString() {
			return Utils.Format("DEBUG: {0}", Message);
		}

		public override bool Valid { get; } = true;
	}
}
