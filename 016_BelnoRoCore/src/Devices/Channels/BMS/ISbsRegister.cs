namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// A Smart Battery register, answered with SBS responses.
    /// </summary>
    public interface ISbsRegister : IBmsRegister<ISBSResponse>, IBmsRegisterBase
    {
    }
}
