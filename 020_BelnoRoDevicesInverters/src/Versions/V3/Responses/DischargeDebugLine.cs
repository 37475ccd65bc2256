/*
 * Wraps one raw debug text line from the discharger as a response that is always valid and prints
 * with a DEBUG prefix.
 */
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logging;
namespace BelnoRo.Devices.Inverters.Versions.V3.Responses
{
    /// <summary>
    /// A debug line, that we've printed.
    /// </summary>
    public class DischargeDebugLine : InverterResponse, IDischargerDebugLine
    {
        /// <summary>
        /// The logger is not used; the whole message is kept unparsed, so any string yields a
        /// response.
        /// </summary>
        public static DischargeDebugLine ParseInverterResponse(ILogger logger, string message)
        {
            return new DischargeDebugLine{Message = message};
        }

        public string Message
        {
            get; private set;
        }

        #region Public overrides

        public override string ToString()
        {
            return Utils.Format("DEBUG: {0}", Message);
        }

        public override bool Valid { get; }  = true;
        #endregion
    }
}
