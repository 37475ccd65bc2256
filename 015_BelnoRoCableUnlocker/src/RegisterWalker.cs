using System;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.CableUnlocker
{
    internal class RegisterWalker
    {
        private RegisterWalker _recursiveResolving;
        private BmsRegister[] _registers;
        private readonly IParentDevice _dev;
        private Action<object, ISBSResponse> _callback;
        private readonly IProgressMonitor _progressMonitor;

        private Type _type;

        private int _setIndex;
        private int _index;
        public RegisterWalker(IParentDevice dev, Action<object, ISBSResponse> callback) : this(callback, null) => _dev = dev;
        public RegisterWalker(Action<object, ISBSResponse> callback, IProgressMonitor progressMonitor)
        {
            _callback = callback ?? throw new ArgumentNullException(nameof(callback));
            _progressMonitor = progressMonitor;
        }

        public bool Start(params IRegisterSet[] registerSets)
        {
            RegisterSets = registerSets;
            if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
            {
                CustomRegisterSetProvider = (IDynamicRegisterSet)RegisterSets[0];
                RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
            }
            if (RegisterSets.Length == 0)
            {
                return false;
            }
            SetRegisterSet(0);
            return DoNextRegisterSet(null);
        }
        
        public bool Start(Type type, params IRegisterSet[] registerSets)
        {
            _type = type;
            RegisterSets = registerSets;
            if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
            {
                CustomRegisterSetProvider = (IDynamicRegisterSet)RegisterSets[0];
                RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
            }
            if (RegisterSets.Length == 0)
            {
                return false;
            }
            SetRegisterSet(0);
            return DoNextRegisterSet(null);
        }

        private bool DoNextRegisterSet(ISBSResponse resp) => (CurrentRegisterSet as ICustomRegisterSet)?.PrepareRegisterSetReadout(CustomRegisterSetPrepared) ?? PollNextRegister(resp);

        private void SetRegisterSet(int index)
        {
            _index = 0;
            _setIndex = index;
            CurrentRegisterSet = RegisterSets[index];
            _registers = ReflectionUtils.GetRegisters(CurrentRegisterSet, _type);
        }

        private void CustomRegisterSetPrepared(object sender, ISBSResponse args)
        {
            _ = args.Success;
            PollNextRegister(args);
        }

        private bool PollNextRegister(ISBSResponse response)
        {
            while (!_registers[_index].Read(RegisterReadFinished))
            {
                if (!SelectNextRegister())
                {
                    return PollNextRegisterSet(response);
                }
            }
            return true;
        }

        private void RegisterReadFinished(object sender, ISBSResponse args)
        {
            _ = args.Success;
            if (!TryEnumerateRegisterSet())
            {
                PollNext(args);
            }
        }

        private bool TryEnumerateRegisterSet()
        {
            if (!(_registers[_index] is IRegisterSet setRegister))
            {
                return false;
            }
            _recursiveResolving = new RegisterWalker(_dev, RegisterSetFinished);
            return _recursiveResolving.Start(setRegister);
        }

        private void PollNext(ISBSResponse resp)
        {
            if (SelectNextRegister())
            {
                PollNextRegister(resp);
            }
            else
            {
                PollNextRegisterSet(resp);
            }
        }

        private bool SelectNextRegister()
        {
            while (++_index < _registers.Length)
            {
                if (_registers[_index] == CustomRegisterSetProvider)
                {
                    continue;
                }
                return true;
            }
            return false;
        }

        private void RegisterSetFinished(object sender, ISBSResponse args)
        {
            _recursiveResolving = null;
            var _ = args.Success;
            PollNext(args);
        }

        private bool PollNextRegisterSet(ISBSResponse result)
        {
            if (++_setIndex < RegisterSets.Length)
            {
                SetRegisterSet(_setIndex);
                return DoNextRegisterSet(result);
            }
            else
            {
                _dev.NotifyChanged(CurrentRegisterSet);
                _callback?.Invoke(this, result);
                _callback = null;
                return true;
            }
        }

        public IRegisterSet CurrentRegisterSet { get; private set; }
        public IRegisterSet[] RegisterSets { get; private set; }
        public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }
    }
}
