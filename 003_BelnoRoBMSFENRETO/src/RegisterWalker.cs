using System;
using System.Linq;
using System.Reflection;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Plugins;
using BelnoRo.Core;
using IRegisterSet = BelnoRo.BMS.FENRETO.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.FENRETO
{
    /// <summary>
    /// Walks register sets one register at a time, each read completing asynchronously and
    /// triggering the next; nested register sets are handled by a child walker.
    /// </summary>
    internal class RegisterWalker
    {
        public IRegisterSet CurrentRegisterSet { get; private set; }
        private BmsRegister[] _registers;
        public IRegisterSet[] RegisterSets { get; private set; }
        public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }
        private RegisterWalker _recursiveResolving;

        private IParentDevice _dev;
        private Action<object, ISBSResponse> _callback;
        private readonly IBMSChannel _channel;
        private readonly ReadMode _readMode;
        private readonly IProgressMonitor _progressMonitor;

        public RegisterWalker(IParentDevice dev, ReadMode readMode, Action<object, ISBSResponse> callback)
            : this(dev, readMode, callback, null)
        {
        }

        public RegisterWalker(IParentDevice dev, ReadMode readMode, Action<object, ISBSResponse> callback, IProgressMonitor progressMonitor)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            _dev = dev ?? throw new ArgumentNullException("dev");
            _channel = (dev as BMSPlugin)?.Channel;

            _callback = callback;
            _readMode = readMode;
            _progressMonitor = progressMonitor;
        }

        public bool Start(params IRegisterSet[] registerSets)
        {
            RegisterSets = registerSets;

            // A single dynamic set is replaced by the custom register sets held inside it; if none
            // are found the walk returns false.
            if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
            {
                // this is a custom register set provider, discover registersets it contains
                CustomRegisterSetProvider = RegisterSets[0] as IDynamicRegisterSet;
                RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
            }

            if (RegisterSets.Length == 0)
            {
                return false;
            }

            SetRegisterSet(0);
            return DoNextRegisterSet(null);
        }

        bool DoNextRegisterSet(ISBSResponse resp)
        {
            // Custom sets must be prepared first; reading resumes in CustomRegisterSetPrepared
            // once the device answers.
            if (CurrentRegisterSet is ICustomRegisterSet)
            {
                // prepare the target registerset
                bool success =
                    (CurrentRegisterSet as ICustomRegisterSet).PrepareRegisterSetReadout(
                        CustomRegisterSetPrepared);
                return success;
            }

            return PollNextRegister(resp);
        }

        void SetRegisterSet(int index)
        {
            _index = 0;
            _setIndex = index;
            CurrentRegisterSet = RegisterSets[index];
            _registers = ReflectionUtils.GetRegisters(CurrentRegisterSet);
        }

        void CustomRegisterSetPrepared(object sender, ISBSResponse args)
        {
            if (args.Success == false)
            {
                Failed(string.Format("Failed to prepare: {0}", CurrentRegisterSet), args);
            }
            else
            {
                PollNextRegister(args);
            }
        }

        private void Failed(string msg, ISBSResponse resp)
        {
            // _channel is the parent plugin's BMS channel.
            _channel.LogWarning(Source.BMSCommunication, "Failed with error: " + msg);

            if (_callback != null)
            {
                _callback(this, resp);
            }

            // Clearing the callback ensures the owner is notified at most once even if later
            // completions arrive.
            _callback = null;
        }

        int _setIndex, _index;
        bool PollNextRegister(ISBSResponse resp)
        {
            // Read returning false means the read could not start; the loop skips ahead until one
            // starts or the set runs out.
            while (_registers[_index].Read(_readMode, RegisterReadFinished) == false)
            {
                // failed to kick off: select next register and try again
                if (SelectNextRegister() == false)
                {
                    // no more registers in this set: go to next
                    return PollNextRegisterSet(resp);
                }
            }

            return true;
        }

        void RegisterReadFinished(object sender, ISBSResponse args)
        {
            bool failed = (args.Success == false);

            // Only a failure on the first register aborts the whole walk; failures on later
            // registers are ignored and the walk continues.
            if (failed && _index == 0)
            {
                // failure on first register is an error. transferring ends here.
                string error = string.Format("Failed to read register: {0} - {1}", _registers[_index].Register, _registers[_index].Name);
                _channel.LogDebug(Source.BMSCommunication, error);
                // Unlike Failed, this path leaves _callback set, so a later completion could call
                // it again.
                _callback(this, args);
                return;
            }

            if (TryEnumerateRegisterSet() == true)
            {
                return;
            }

            PollNext(args);
        }

        bool TryEnumerateRegisterSet()
        {
            var regset = _registers[_index] as IRegisterSet;
            if (regset == null)
            {
                return false;
            }

            // walk down the tree by instantiating another walker subtask
            _recursiveResolving = new RegisterWalker(_dev,_readMode, RegisterSetFinished);
            // The child walker reports back through RegisterSetFinished, which resumes this walker
            // at the next register.
            return _recursiveResolving.Start(regset);
        }

        void PollNext(ISBSResponse response)
        {
            if (SelectNextRegister())
            {
                PollNextRegister(response);
                return;
            }

            // no more registers here, go to the next set
            PollNextRegisterSet(response);
        }

        // select the next register to fetch. returns false if the current registerset is exhausted yet
        bool SelectNextRegister()
        {
            // skip custom registers as they are used only to generate custom readouts
            while (++_index < _registers.Length)
            {
                // Reference comparison against the provider object, so the provider itself is
                // never read as a plain register.
                if ((object)_registers[_index] != CustomRegisterSetProvider)
                    return true;
            }

            return false;
        }

        void RegisterSetFinished(object sender, ISBSResponse args)
        {
            // resolve next subtree or exit
            _recursiveResolving = null;

            PollNext(args);
        }

        bool PollNextRegisterSet(ISBSResponse result)
        {
            // Advancing past the last set ends the walk; the final response is passed to the owner
            // once.
            if (++_setIndex < RegisterSets.Length)
            {
                SetRegisterSet(_setIndex);

                return DoNextRegisterSet(result);
            }

            // finished
            if (_callback != null)
            {
                _callback(this, result);
            }

            _callback = null;

            return true;
        }
    }

    static class ReflectionUtils
    {
        internal static FieldInfo[] GetFields(IRegisterSet regset)
        {
            // Only fields whose current value is a BmsRegister count, so null register fields are
            // dropped and the order follows reflection's field order.
            return regset.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).Where((t) => t.GetValue(regset) is BmsRegister).ToArray();
        }

        internal static BmsRegister[] GetRegisters(IRegisterSet regset)
        {
            return GetFields(regset).Select((t) => t.GetValue(regset) as BmsRegister).ToArray();
        }

        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
        {
            try
            {
                // Takes the first non-public instance field holding an ICustomRegisterSet array;
                // no such field makes First throw, which becomes an empty result.
                return
                    regset.GetType()
                        .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .First((t) => t.GetValue(regset) is ICustomRegisterSet[])
                        .GetValue(regset) as IRegisterSet[];
            }
            catch (Exception)
            {
                return new IRegisterSet[] { };
            }
        }
    }
}
