namespace BelnoRo.Core.Devices.Channels
{
    /// <summary>
    /// A channel that both charges and discharges, as a battery slot drives it.
    /// </summary>
    public interface ICombinedChannel : IChargeChannel, IDischargeChannel
    {
    }
}
