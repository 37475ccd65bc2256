/*
 * Defines the device that registers talk through. Registers go in as TU and responses come back as
 * T. T must be an ICommunicationResponse, and TU must be an IRegister<T>. Because TU is
 * contravariant, a device built for a base register type also serves derived register types.
 */
using DalteVo.Firmware.LibUpdate.RegisterSets;
using System;
using System.Diagnostics.CodeAnalysis;

namespace DalteVo.Firmware.LibUpdate
{
    public interface IParentDevice<T, in TU>
        where T : ICommunicationResponse
        where TU : IRegister<T>
    {
        void Prepare();

        bool Read(TU reg, Action<object, T> responseCallback);

        bool Write(TU reg, Action<object, T> responseCallback);

        void ResetCommunication();

        bool Validate(T response);

        /// <summary>
        /// One overload takes a single register and the other a whole register set.
        /// </summary>
        void NotifyChanged(IRegister<T> reg);
        void NotifyChanged(IRegisterSet regset);

        void ClearInternalExceptions();

        void ShowInternalExceptions(string msg, string title);
    }

    /// <summary>
    /// The device every register of this library talks through (Bootloader implements it).
    /// </summary>
    public interface IParentDevice : IParentDevice<ICommunicationResponse, IRegister>
    {
    }
}
