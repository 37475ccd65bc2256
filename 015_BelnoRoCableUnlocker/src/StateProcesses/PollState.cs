using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes.CableRegisters;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker.StateProcesses
{
    /// <summary>
    /// Reads the poll register set once and reports whether the chip is in the unlocked state.
    /// </summary>
    internal class PollState
    {
        #region --- Fields ---

        private readonly DeviceUnlocker _dev;

        private readonly DevPollRegisterSet _registerSet;
        private readonly IProgressMonitor _progressMonitor;
        private readonly Action<CableUnlockInformation> _callback;
        #endregion

        #region --- Constructors ---

        internal PollState(DeviceUnlocker dev, IProgressMonitor progressMonitor, Action<CableUnlockInformation> callback)
        {
            if (dev == null)
            {
                throw new ArgumentNullException(nameof(dev));
            }
            _dev = dev;
            _registerSet = new DevPollRegisterSet(dev, true);
            _progressMonitor = progressMonitor;
            _callback = callback;
        }
        #endregion

        #region --- Methods ---

        internal bool Start()
        {
            RegisterWalker walker = new RegisterWalker(_dev, Callback);
            return walker.Start(new IRegisterSet[] {_registerSet});
        }

        private void Callback(object sender, ISBSResponse response)
        {
            // A partial match still counts, because the state register may have been read even
            // when other registers of the set were not.
            bool unlocked = (response.Success || response.FailureCode == FailureCode.MultipleRegisterPartiallyMatched) && _registerSet.State.State == BmsStateRegister.States.Unlocked;
            _progressMonitor?.Done();
            _callback?.Invoke( new CableUnlockInformation(unlocked, _dev, response));
        }
        #endregion
    }
}
