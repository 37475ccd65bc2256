using System;
using System.Diagnostics.CodeAnalysis;

namespace DalteVo.Firmware.LibUpdate
{
    /// <summary>
    /// Register operations are asynchronous and return a bool, with the response delivered to the
    /// callback.
    /// </summary>
    public interface IRegister<T> : IRegisterBase where T : ICommunicationResponse
    {
        bool Read(Action<object, T> callback);

        bool Write(byte[] value, Action<object, T> callback);
    }

    /// <summary>
    /// The register form the parent devices take: its responses are plain ICommunicationResponse.
    /// </summary>
    public interface IRegister : IRegister<ICommunicationResponse>
    {
    }
}
