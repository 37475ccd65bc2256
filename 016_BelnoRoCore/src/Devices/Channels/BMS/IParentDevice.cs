/*
 * Contract for a device that reads, writes and validates BMS registers of a given response type,
 * and is notified when a register or register set changes.
 */
#region + Imports +

#endregion

namespace BelnoRo.Core.Devices.Channels.BMS
{
    /// <summary>
    /// TU is declared contravariant ("in") because it appears only as an input parameter.
    /// </summary>
    public interface IParentDevice<T, in TU>
        where T : IBMSResponse
        where TU : IBmsRegister<T>
    {
        bool Read(TU reg, System.Action<object, T> responseCallback);

        bool Write(TU reg, System.Action<object, T> responseCallback);

        bool Validate(T response);

        void NotifyChanged(IBmsRegister<T> reg);
        void NotifyChanged(IRegisterSet regset);
    }

    /// <summary>
    /// A device reached through Smart Battery registers.
    /// </summary>
    public interface IParentDevice : IParentDevice<ISBSResponse, ISbsRegister>
    {
    }
}
