#region + Imports +

using BelnoRo.Core.Communication;

#endregion

namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// Framer interface.
    /// </summary>
    public interface IFramer
    {
        /// <summary>
        /// Frames the bus data.
        /// </summary>
        /// <param name="action">The bms action.</param>
        /// <param name="register">The register.</param>
        /// <param name="data">The data.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        byte[] BusData(BMSAction action, int register, byte[] data, int length);

        /// <summary>
        /// Frames the bus data.
        /// </summary>
        /// <param name="action">The bms action.</param>
        /// <param name="register">The register.</param>
        /// <param name="data">The data.</param>
        /// <param name="usartSendData">The usart transmit data.</param>
        /// <param name="length">The length.</param>
        /// <returns></returns>
        byte[] BusData(BMSAction action, int register, byte[] data, byte[] usartSendData, int length);

        /// <summary>
        /// Calculates the read length.
        /// </summary>
        /// <param name="length">The length.</param>
        /// <returns>The real transfer length</returns>
        int CalculateReadLength(int length);

        /// <summary>
        /// Frames the transmit data.
        /// </summary>
        /// <param name="action">The bms action.</param>
        /// <param name="register">The register.</param>
        /// <param name="data">The data.</param>
        /// <returns></returns>
        byte[] FrameTransmitData(BMSAction action, int register, byte[] data);

        /// <summary>
        /// Frames the response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns></returns>
        IBMSResponse FrameResponse(IBMSResponse response);
    }
}
