/*
 * Hooks a register set receives before and after a readout.
 */
namespace BelnoRo.Core.Devices.Channels.BMS
{
    public interface IRegisterSet
    {
        void StartingReadout();
        void FinishedReadaout(IBMSResponse response);
    }
}
