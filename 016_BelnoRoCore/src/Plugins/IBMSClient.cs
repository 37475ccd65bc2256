using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.Core.Plugins
{
	/// <summary>
	/// The IBMSClient provides the interface between the IBMSPlugin and the BMS channel.
	/// Create new methods as needed.
	/// </summary>
	public interface IBMSClient
	{
		/// <summary>
		/// Returns whether the reset of the channel state succeeded.
		/// </summary>
		bool ResetState();

		BMSChannelConfiguration ChannelConfiguration { get; }

        string BmsPluginState { get; }
	}
}
