using System;
using DalteVo.Firmware.LibUpdate.Atomics;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;

namespace DalteVo.Firmware.LibUpdate
{
    /// <summary>
    ///     Walker for a group of Registers
    /// </summary>
    internal class RegisterWalker
    {
        /// <summary>
        /// Completion is reported through InvokeAndClear once the last register set is done, with
        /// the last response passed along.
        /// </summary>
        private readonly AtomicAction<object, ICommunicationResponse> _callback = new AtomicAction<object, ICommunicationResponse>();
        private readonly IParentDevice _dev;
        private int _index;
        private RegisterWalker _recursiveResolving;
        private Register[] _registers;
        private int _setIndex;

        /// <summary>
        ///     Initializes a new instance of the <see cref="RegisterWalker" /> class.
        /// </summary>
        /// <param name="dev">The dev.</param>
        /// <param name="callback">The callback.</param>
        /// <exception cref="ArgumentNullException">
        ///     dev
        ///     or
        ///     callback
        /// </exception>
        public RegisterWalker(IParentDevice dev, Action<object, ICommunicationResponse> callback)
        {
            _dev = dev ?? throw new ArgumentNullException(nameof(dev));
            _callback.Set(callback ?? throw new ArgumentNullException(nameof(callback)));
        }

        /// <summary>
        ///     Gets the current RegisterSet.
        /// </summary>
        /// <value>The current register set.</value>
        public IRegisterSet CurrentRegisterSet { get; private set; }

        /// <summary>
        ///     Gets the register sets.
        /// </summary>
        /// <value>The register sets.</value>
        public IRegisterSet[] RegisterSets { get; private set; }

        /// <summary>
        /// Set only when Start receives a single IDynamicRegisterSet. SelectNextRegister skips this
        /// object so the provider is not walked inside its own sets.
        /// </summary>
        public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }

        /// <summary>
        ///     Starts with the specified register sets.
        /// </summary>
        /// <param name="registerSets">The register sets.</param>
        /// <returns><c>true</c> if successfully started polling the RegisterSets, <c>false</c> if not</returns>
        public bool Start(params IRegisterSet[] registerSets)
        {
            // registerSets must not be null, because Length is read without a check.
            RegisterSets = registerSets;

            // A lone dynamic set is replaced by the sets ReflectionUtils builds from it.
            if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
            {
                CustomRegisterSetProvider = (IDynamicRegisterSet) RegisterSets[0];
                RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
            }

            // Nothing to walk: Start returns false and the callback is never invoked.
            if (RegisterSets.Length == 0)
            {
                return false;
            }

            SetRegisterSet(0);
            return DoNextRegisterSet();
        }

        /// <summary>
        ///     Does the next register set.
        /// </summary>
        /// <returns><c>true</c> if successfully completed with the next RegisterSet, <c>false</c> if not</returns>
        private bool DoNextRegisterSet(ICommunicationResponse response = null)
        {
            // A custom set must prepare its readout first. Polling then resumes in
            // CustomRegisterSetPrepared, and the result here is whatever PrepareRegisterSetReadout
            // returns.
            if (CurrentRegisterSet is ICustomRegisterSet customSet)
            {
                return customSet.PrepareRegisterSetReadout(CustomRegisterSetPrepared);
            }

            return PollNextRegister(response);
        }

        /// <summary>
        ///     Sets the register set.
        /// </summary>
        /// <param name="index">The index.</param>
        private void SetRegisterSet(int index)
        {
            // The register index restarts for every set. The set's register array must not be
            // empty, because PollNextRegister reads _registers[0] unguarded.
            _index = 0;
            _setIndex = index;
            CurrentRegisterSet = RegisterSets[index];
            _registers = ReflectionUtils.GetRegisters(CurrentRegisterSet);
        }

        private void CustomRegisterSetPrepared(object sender, ICommunicationResponse args)
        {
            PollNextRegister(args);
        }

        /// <summary>
        ///     Poll, The next register.
        /// </summary>
        /// <returns><c>true</c> if successfully polled the next register, <c>false</c> if not</returns>
        private bool PollNextRegister(ICommunicationResponse response = null)
        {
            // Read returning true means a read was started and RegisterReadFinished continues the
            // walk. Returning false moves on at once to the next register, and then to the next
            // set.
            while (!_registers[_index].Read(RegisterReadFinished))
            {
                if (!SelectNextRegister())
                {
                    return PollNextRegisterSet(response);
                }
            }

            return true;
        }

        /// <summary>
        ///     Registers the read finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ICommunicationResponse" /> instance containing the event data.</param>
        private void RegisterReadFinished(object sender, ICommunicationResponse args)
        {
            // A register that is itself a set is walked by a child walker, and RegisterSetFinished
            // resumes this one. Otherwise the walk moves on directly.
            if (!TryEnumerateRegisterSet())
            {
                PollNext(args);
            }
        }

        /// <summary>
        ///     Tries the enumerate register set.
        /// </summary>
        /// <returns><c>true</c> if a sub registerset was found and enumeration has been started, <c>false</c> other</returns>
        private bool TryEnumerateRegisterSet()
        {
            if (_registers[_index] is IRegisterSet set)
            {
                // The child is kept in _recursiveResolving until it reports back. If the sub set
                // yields no sets, Start returns false and this walker continues at once.
                _recursiveResolving = new RegisterWalker(_dev, RegisterSetFinished);
                return _recursiveResolving.Start(set);
            }

            return false;
        }

        /// <summary>
        /// Return values are dropped here, because this runs from read or child callbacks.
        /// </summary>
        private void PollNext(ICommunicationResponse response)
        {
            if (SelectNextRegister())
            {
                PollNextRegister(response);
            }
            else
            {
                PollNextRegisterSet(response);
            }
        }

        /// <summary>
        ///     Selects the next register.
        /// </summary>
        /// <returns><c>true</c> if a new Register is selected, <c>false</c> if the RegisterWalker is finished</returns>
        private bool SelectNextRegister()
        {
            // The pre-increment moves past the current register before testing.
            while (++_index < _registers.Length)
            {
                if (_registers[_index] != CustomRegisterSetProvider)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        ///     Registers the set finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="ICommunicationResponse" /> instance containing the event data.</param>
        private void RegisterSetFinished(object sender, ICommunicationResponse args)
        {
            // The finished child walker is released before the walk goes on.
            _recursiveResolving = null;

            PollNext(args);
        }

        /// <summary>
        ///     Poll, next register set.
        /// </summary>
        /// <returns><c>true</c> on success, <c>false</c> otherwise</returns>
        private bool PollNextRegisterSet(ICommunicationResponse response = null)
        {
            // Past the last set, the owner is called back once and true is returned.
            if (++_setIndex < RegisterSets.Length)
            {
                SetRegisterSet(_setIndex);
                return DoNextRegisterSet(response);
            }

            _callback.InvokeAndClear(this, response);
            return true;
        }
    }
}
