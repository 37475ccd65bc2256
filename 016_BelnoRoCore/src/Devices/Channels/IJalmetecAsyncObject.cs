/*
 * Disposable named asynchronous object that can be asked to suspend.
 */
using System;

namespace BelnoRo.Core.Devices.Channels
{
    public interface IJalmetecAsyncObject : IDisposable
    {
        bool Suspend();
        string Name { get; }
    }
}
