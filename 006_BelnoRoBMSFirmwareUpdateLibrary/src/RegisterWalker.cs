using System;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Devices.Channels.BMS;
using IRegisterSet = BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    /// <summary>
    /// Walks register sets asynchronously one register at a time, descending into registers that
    /// are register sets themselves, and invokes the callback once at the end.
    /// </summary>
    class RegisterWalker
    {
        /// <summary>
        /// The register set being currently traversed.
        /// </summary>
        public IRegisterSet CurrentRegisterSet { get; private set; }
        /// <summary>
        /// All registers of the current register set.
        /// </summary>
        SbsRegister[] _registers;
        /// <summary>
        /// Sub-resolve of registers, only for
        /// nested regsets.
        /// </summary>
        RegisterWalker _recursiveResolving;

        /// <summary>
        /// The set of available register sets.
        /// 
        /// When multiple are provided, they are traversed
        /// in order of appearence in the given array.
        /// </summary>
        public IRegisterSet[] RegisterSets { get; private set; }
        /// <summary>
        /// If the provided register sets contain a dynamic
        /// register set, this caches the instance.
        /// </summary>
        public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }
        /// <summary>
        /// The active device context used.
        /// </summary>
        readonly IParentDevice _dev;
        /// <summary>
        /// Index of current register set.
        /// </summary>
        int _setIndex;
        /// <summary>
        /// Index of current register.
        /// </summary>
        int _index;

        /// <summary>
        /// A wrapping event handler to enqueue multithreaded calls.
        /// </summary>
        readonly AtomicAction<object, ISBSResponse> _callback = new AtomicAction<object, ISBSResponse>();

        public RegisterWalker(IParentDevice dev, Action<object, ISBSResponse> callback)
        {
            if (dev == null) throw new ArgumentNullException("dev");
            if (callback == null) throw new ArgumentNullException("callback");

            _dev = dev;
            _callback.Set(callback);
        }

        /// <summary>
        /// Starts the walking procedure for one or multiple register sets.
        /// </summary>
        /// <param name="registerSets">
        /// The set of register sets to walk, these will be walked
        /// one by one sequentally in the order provied; Only one
        /// set of walking can be performed per Walker instance, but
        /// one walker instance can do infinite walks.
        /// </param>
        /// <returns>
        /// Whether or not the start-up was successful.
        /// 
        /// Note, there is no guarantee that walking will be successfull
        /// due to the asynchronous nature of I2C communication.
        /// </returns>
        public bool Start(params IRegisterSet[] registerSets)
        {
            RegisterSets = registerSets;

            // A single dynamic set is replaced by the custom sets it holds; the provider itself is
            // skipped later in SelectNextRegister.
            if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
            {
                CustomRegisterSetProvider = (IDynamicRegisterSet) RegisterSets[0];
                RegisterSets  = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
            }

            // An empty list fails the start without ever invoking the callback.
            if (RegisterSets.Length == 0)  return false;
            SetRegisterSet(0);
            return DoNextRegisterSet(null);
        }

        bool DoNextRegisterSet(ISBSResponse response)
        {
            var custom = CurrentRegisterSet as ICustomRegisterSet;
            if (custom == null)  return PollNextRegister(response);

            return custom.PrepareRegisterSetReadout(CustomRegisterSetPrepared);
        }

        /// <summary>
        /// Invoked when the upcoming custom register set
        /// has finished preparing, may or may not be successful,
        /// to poll the next register form the new set.
        /// </summary>
        /// <param name="sender">The instance of the calling device.</param>
        /// <param name="args">
        /// The response to basically everything in the universe,
        /// which may or may not be the question triggering the
        /// current callback invokation.
        /// </param>
        void CustomRegisterSetPrepared(object sender, ISBSResponse args)
        {
            var res = args.Success;
            PollNextRegister(args);
        }

        /// <summary>
        /// Sets the register set to walk.
        /// </summary>
        /// <param name="index">The target register set.</param>
        void SetRegisterSet(int index)
        {
            _index    = 0;
            _setIndex = index;
            
            CurrentRegisterSet = RegisterSets[index];
            _registers         = ReflectionUtils.GetRegisters(CurrentRegisterSet);
        }

        /// <summary>
        /// Polls the next device register.
        /// </summary>
        /// <param name="response"></param>
        /// <returns>
        /// Whether or not the poll was successful.
        /// </returns>
        /// <remarks>
        /// This is a recursive function, to optimize
        /// calling performance, it uses the return value
        /// to indicate failure of other actions in the
        /// direct call stack. This allows skipping the
        /// 'is successfull' checks by simply returning
        /// them as respond and evaluating whether the
        /// entire call stack was successful or not.
        /// </remarks>
        bool PollNextRegister(ISBSResponse response)
        {
            // A register whose read cannot be started is skipped; when none remain, walking
            // continues with the next set.
            while (!_registers[_index].Read(RegisterReadFinished))
                if (!SelectNextRegister())  return PollNextRegisterSet(response);
            return true;
        }
        /// <summary>
        /// Runs on the read completion; a nested register set is walked fully before the next
        /// register here is polled.
        /// </summary>
        void RegisterReadFinished(object sender, ISBSResponse args)
        {
            var res = args.Success;
            if(!TryEnumerateRegisterSet())
                PollNext(args);
        }

        bool TryEnumerateRegisterSet()
        {
            var regset = _registers[_index] as IRegisterSet;
            if (regset == null)  return false;
            _recursiveResolving = new RegisterWalker(_dev, RegisterSetFinished);
            return _recursiveResolving.Start(regset);
        }

        void PollNext(ISBSResponse response)
        {
            if (SelectNextRegister()) PollNextRegister(response);
            else PollNextRegisterSet(response);
        }

        bool SelectNextRegister()
        {
            // The first register of each set is read without this provider check, since only later
            // indexes pass through here.
            while(++_index < _registers.Length)
                if(_registers[_index] != CustomRegisterSetProvider)
                    return true;
            return false;
        }
        void RegisterSetFinished(object sender, ISBSResponse args)
        {
            _recursiveResolving = null;
            var res = args.Success;
            PollNext(args);
        }

        bool PollNextRegisterSet(ISBSResponse response)
        {
            // After the last set the callback runs once and is cleared, so later stray completions
            // do not reach it again.
            if (++_setIndex < RegisterSets.Length)
            {
                SetRegisterSet(_setIndex);
                return DoNextRegisterSet(response);
            }

            // The last response seen is passed on, so its Success does not reflect earlier
            // failures.
            _callback.InvokeAndClear(this, response);
            return true;
        }
    }
}
