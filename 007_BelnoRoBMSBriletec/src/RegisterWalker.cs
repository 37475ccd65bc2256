/*
 * Reads the registers of one or more register sets over a BMS channel one at a time, advancing
 * from completion callbacks rather than by waiting in a loop. Each finished read moves the cursor
 * (_setIndex, _index) to the next register and crosses into the next set when the current one runs
 * out. A register that is itself a register set is walked by a child walker before the parent
 * resumes. Custom sets are first asked to prepare their readout. The caller's callback reports the
 * end of the walk, or an early failure.
 */
using BelnoRo.BMS.Briletec.RegisterSets;
using IRegisterSet = BelnoRo.BMS.Briletec.RegisterSets.IRegisterSet;
using BelnoRo.BMS.Briletec.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using System;

namespace BelnoRo.BMS.Briletec
{
    class RegisterWalker
    {
        private readonly IBMSChannel _channel;
        private readonly ReadMode _readMode;
        private readonly IProgressMonitor _progressMonitor;

        /// <summary>
        /// Holds the current set's registers; _index points into this array and _setIndex into
        /// RegisterSets.
        /// </summary>
        private BmsRegister[] _registers;
        private int _setIndex, _index;

        /// <summary>
        /// Holds the child walker for a nested register set while it runs; RegisterSetFinished
        /// clears it.
        /// </summary>
        private RegisterWalker _recursiveResolving;
        private EventHandler<BmsRegisterReadArgs> _callback;

        public RegisterWalker(IBMSChannel channel, ReadMode readMode, EventHandler<BmsRegisterReadArgs> callback)
            : this(channel, readMode, callback, null)
        {
        }

        public RegisterWalker(IBMSChannel channel, ReadMode readMode, EventHandler<BmsRegisterReadArgs> callback, IProgressMonitor progressMonitor)
        {
            if(channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            if(callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            this._channel = channel;
            this._callback = callback;
            this._readMode = readMode;
            this._progressMonitor = progressMonitor;
        }

        public IRegisterSet CurrentRegisterSet { get; private set; }
        public IRegisterSet[] RegisterSets { get; private set; }
        public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }


        /// <summary>
        /// A single dynamic set is replaced by the custom sets found in its fields; if no sets
        /// remain, false is returned and the callback is never invoked.
        /// </summary>
        public bool Start(params IRegisterSet[] registerSets)
        {
            RegisterSets = registerSets;
            if (RegisterSets.Length == 1)
            {
                if (RegisterSets[0] is IDynamicRegisterSet)
                {
                    CustomRegisterSetProvider = (IDynamicRegisterSet)RegisterSets[0];
                    RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
                }
            }

            if(RegisterSets.Length == 0)
            {
                return false;
            }

            SetRegisterSet(0);
            return DoNextRegisterSet(null);
        }

        private bool DoNextRegisterSet(IBMSResponse resp)
        {
            ICustomRegisterSet resolvingSet = CurrentRegisterSet as ICustomRegisterSet;
            if (resolvingSet != null)
            {
                // Polling resumes only when the set calls CustomRegisterSetPrepared, whatever the
                // success flag it reports.
                return resolvingSet.PrepareRegisterSetReadout(_channel, CustomRegisterSetPrepared);
            }
            return PollNextRegister(resp);
        }

        private void SetRegisterSet(int index)
        {
            _index = 0;
            _setIndex = index;
            CurrentRegisterSet = RegisterSets[index];
            _registers = ReflectionUtils.GetRegisters(CurrentRegisterSet);
        }

        private void CustomRegisterSetPrepared(object sender, BmsRegisterReadArgs args)
        {
            bool success = args.Success;
            PollNextRegister(args.Response);
        }

        private bool PollNextRegister(IBMSResponse resp)
        {
            // False is taken to mean no read is pending, so the loop moves to the next register;
            // true hands control to RegisterReadFinished.
            while (!_registers[_index].ReadRegister(_channel, _readMode, RegisterReadFinished))
            {
                if (!SelectNextRegister())
                {
                    return PollNextRegisterSet(resp, true);
                }
            }
            return true;
        }

        private void RegisterReadFinished(object sender, BmsRegisterReadArgs args)
        {
            // A failure on the first register of a set ends the walk: the callback gets the failed
            // args and no further register is polled.
            if (!args.Success && _index == 0)
            {
                _channel.LogDebug(Source.BMSCommunication, "Failed to read register: {0} - {1}", _registers[_index].Register, _registers[_index].Name);
                _callback.Invoke(this, args);
                return;
            }

            if (!TryEnumerateRegisterSet())
            {
                PollNext(args.Response);
            }
        }

        private bool TryEnumerateRegisterSet()
        {
            IRegisterSet regSet = _registers[_index] as IRegisterSet;
            if(regSet == null)
            {
                return false;
            }

            _recursiveResolving = new RegisterWalker(_channel, _readMode, RegisterSetFinished);
            // If the child finds no sets, Start returns false and RegisterReadFinished carries on
            // with PollNext instead.
            return _recursiveResolving.Start(regSet);
        }

        private void PollNext(IBMSResponse resp)
        {
            if (SelectNextRegister())
            {
                PollNextRegister(resp);
            }
            else
            {
                PollNextRegisterSet(resp, true);
            }
        }

        private bool SelectNextRegister()
        {
            // Entries that are the same object as CustomRegisterSetProvider are skipped. Example:
            // with three registers, _index goes 0, 1, 2 and then 3, which returns false so the
            // next set is taken.
            while (++_index < _registers.Length)
            {
                var register = _registers[_index];
                if (register != CustomRegisterSetProvider)
                {
                    return true;
                }
            }
            return false;
        }

        private void RegisterSetFinished(object sender, BmsRegisterReadArgs args)
        {
            _recursiveResolving = null;
            bool success = args.Success;
            PollNext(args.Response);
        }

        private bool PollNextRegisterSet(IBMSResponse resp, bool result)
        {
            // With two sets, finishing set 0 loads set 1 with _index reset to 0; finishing set 1
            // reports completion.
            if(++_setIndex < RegisterSets.Length)
            {
                SetRegisterSet(_setIndex);
                DoNextRegisterSet(resp);
            }
            else
            {
                _callback?.Invoke(this, new BmsRegisterReadArgs(resp, result));
                // Clearing the callback keeps any later pass through this branch from reporting
                // completion a second time.
                _callback = null;
            }

            return result;
        }
    }
}
