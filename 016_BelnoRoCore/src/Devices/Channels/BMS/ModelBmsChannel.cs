#region + Imports +

using BelnoRo.Core.Communication;
using BelnoRo.Core.LowLevelInterface;
using BelnoRo.Core.Plugins;
using System;

#endregion

namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// Describes a BMS Extensions Mode. Either via direct BMS communication or via SBS (based on BMS)
    /// </summary>

    public enum BMSExtensionMode
    {
        /// <summary>
        /// BMS Mode
        /// </summary>
        Default,

        /// <summary>
        /// Enabled SBS
        /// </summary>
        Sbs,

        /// <summary>
        /// SBS with PEC
        /// </summary>
        SbsWithPec,

        /// <summary>
        /// Custom Framer
        /// </summary>
        Custom,

        /// <summary>
        /// Block transfers of the BMS firmware bootloader over I2C, framed like SBS
        /// </summary>
        Full16Bit,

        /// <summary>
        /// Block transfers of the BMS firmware bootloader through the CAN converter, framed like SBS
        /// </summary>
        LorlarixCan,

        /// <summary>
        /// Block transfers of the BMS cable adapter, framed like SBS
        /// </summary>
        Legacy,

        /// <summary>
        /// Block transfers through the cable's CAN converter, framed like SBS
        /// </summary>
        Mode2
    }

    /// <summary>
    /// Describes a BMS response interface
    /// </summary>
    public interface IBMSResponse
    {
        /// <summary>
        /// Gets the action.
        /// </summary>
        /// <value>
        /// The action.
        /// </value>
        BMSAction Action { get; }

        /// <summary>
        /// Gets the channel.
        /// </summary>
        /// <value>
        /// The channel.
        /// </value>
        Channel Channel { get; }

        /// <summary>
        /// Gets the channel configuration.
        /// </summary>
        /// <value>
        /// The channel configuration.
        /// </value>
        BMSChannelConfiguration ChannelConfiguration { get; }

        /// <summary>
        /// Gets the referring register.
        /// </summary>
        /// <value>
        /// The register's value.
        /// </value>
        int Register { get; }

        /// <summary>
        /// Gets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        byte[] Data { get; }

        /// <summary>
        /// Gets a value indicating whether the transmission was successfull.
        /// </summary>
        /// <value>
        /// <c>true</c> if the receiving was successful; otherwise, <c>false</c>.
        /// </value>
        bool Success { get; }

        /// <summary>
        /// Gets or sets the FailureCode. This field is only set in Failure Cases.
        /// </summary>
        /// <value>
        /// The FailureCode.
        /// </value>
        FailureCode FailureCode { get; set; }

        /// <summary>
        /// Gets the bus (i2c/CAN) data.
        /// </summary>
        /// <value>
        /// The bus data.
        /// </value>
        byte[] BusData { get; }
    }

    /// <summary>
    /// Describes the BMS Channel interface
    /// </summary>
    public interface IBMSChannel : IChannel, Logging.ILogger
    {
        /// <summary>
        /// Makes a claim for the specified plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns></returns>
        bool ClaimChannel(IBMSClient plugin);

        /// <summary>
        /// Restarts this Channel.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <returns></returns>
        bool BMSChannelReset(BMSChannelConfiguration config);

        /// <summary>
        /// Writes the specified bms channel configuration.
        /// </summary>
        /// <param name="config">The bms channel configuration.</param>
        /// <param name="regAddress">The bms register.</param>
        /// <param name="data">The data.</param>
        /// <param name="callback">The callback.</param>
        bool BMSWrite(BMSChannelConfiguration config, byte regAddress, byte[] data, Action<object, IBMSResponse> callback);

        /// <summary>
        /// Writes asynchronously to the BMS Channel.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="reg"></param>
        /// <param name="callback">The write finished callback.</param>
        /// <returns></returns>
        bool BMSWrite(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback);

        /// <summary>
        /// Reads the specified bms channel configuration.
        /// </summary>
        /// <param name="config">The bms channel configuration.</param>
        /// <param name="regAddress">The bms register.</param>
        /// <param name="length">The length.</param>
        /// <param name="callback">The callback.</param>
        bool BMSRead(BMSChannelConfiguration config, byte regAddress, byte length, Action<object, IBMSResponse> callback);

        /// <summary>
        /// Reads asynchronously from the BMS Channel.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="reg"></param>
        /// <param name="callback">The read finished callback.</param>
        bool BMSRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback);

        /// <summary>
        /// BMSs the write read.
        /// </summary>
        /// <param name="config">The bms channel configuration.</param>
        /// <param name="regAddress">The bms register.</param>
        /// <param name="writedata">The write data.</param>
        /// <param name="readlength">The length.</param>
        /// <param name="callback">The callback.</param>
        bool BMSWriteRead(BMSChannelConfiguration config, byte regAddress, byte[] writedata, byte readlength, Action<object, IBMSResponse> callback);

        /// <summary>
        /// Writes asynchronously to the BMS Channel and reads response.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <param name="reg">The register.</param>
        /// <param name="callback">The write read finished callback.</param>
        /// <returns></returns>
        bool BMSWriteRead(BMSChannelConfiguration config, IBmsRegisterBase reg, Action<object, IBMSResponse> callback);

        /// <summary>
        /// Releases the specified plugin.
        /// </summary>
        /// <param name="plugin">The plugin.</param>
        /// <returns></returns>
        bool ReleaseChannel(IBMSClient plugin);
        /// <summary>
        /// Channel this one is built on, which can be itself.
        /// </summary>
        IBMSChannel BaseChannel { get; }
        CommunicationProtocol Protocol { get; }
        Performance.TransactionManagerStatistics<BMSTransaction> LastBmsCommStatistics { get; }
    }
}
