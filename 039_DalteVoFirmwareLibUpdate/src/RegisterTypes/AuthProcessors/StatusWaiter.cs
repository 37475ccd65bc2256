using System.Threading;
using DalteVo.Firmware.LibUpdate.Atomics;

namespace DalteVo.Firmware.LibUpdate.RegisterTypes.AuthProcessors
{
    /// <summary>
    /// Keeps re-reading the status every interval until the expected state and status are reached,
    /// then reports once. Ignore skips that check. Start returns false when the first read cannot
    /// be sent; a later read that cannot be sent reports the failure status.
    /// </summary>
    class StatusWaiter
    {
        private readonly AuthenticationControlRegister _controlReg;
        private readonly int _intervalMs;
        private readonly System.Action<object, ICommunicationResponse, AuthenticationStatus> _callbackHandler;
        private readonly AtomicAction<object, ICommunicationResponse, AuthenticationStatus> _callback = new AtomicAction<object, ICommunicationResponse, AuthenticationStatus>();

        internal StatusWaiter(AuthenticationControlRegister ctrlReg, int intervalMs)
        {
            _controlReg = ctrlReg;
            _intervalMs = intervalMs;

            _callbackHandler = (o, args, state) =>
            {
                // A failed read is reported at once and not retried, so an unreachable device
                // cannot keep this looping.
                if (args.Success)
                {
                    // There is no limit on retries, so a device that never reaches the expected
                    // values is polled forever.
                    var stateMismatch = ExpectedState != AuthState.Ignore && ExpectedState != state.State;
                    var statusMismatch = ExpectedStatus != AuthStatus.Ignore && ExpectedStatus != state.Status;
                    if (statusMismatch || stateMismatch)
                    {
                        var t = new Thread(() =>
                            {
                                Thread.Sleep(_intervalMs);
                                if (!_controlReg.ReadStatus(_callbackHandler))
                                    _callback.InvokeAndClear(o, args, AuthenticationStatus.FailureStatus);
                            })
                        { IsBackground = true, Name = "Interval delay" };
                        t.Start();
                        return;
                    }
                }
                _callback.InvokeAndClear(o, args, state);
            };
        }

        internal bool Start(System.Action<object, ICommunicationResponse, AuthenticationStatus> callback,
                                AuthState expectedState = AuthState.Ignore,
                                AuthStatus expectedStatus = AuthStatus.Ignore)
        {
            _callback.Set(callback);
            ExpectedState = expectedState;
            ExpectedStatus = expectedStatus;
            return _controlReg.ReadStatus(_callbackHandler);
        }

        public AuthState ExpectedState { get; private set; }
        public AuthStatus ExpectedStatus { get; private set; }
    }
}
