/*
 * Reads the registers of one or more register sets one at a time, and each read that starts
 * completes through a callback that moves the walk on. The register index and set index are shared
 * state, advanced by those callbacks. A register that is itself a register set is walked by a
 * child RegisterWalker, whose completion resumes this one. When every set is done, or the first
 * register of a set fails, the caller's callback receives the last response.
 */
using System;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core.Plugins;
using IRegisterSet = BelnoRo.BMS.EvvaVex.RegisterSets.IRegisterSet;

namespace BelnoRo.BMS.EvvaVex
{
	class RegisterWalker
	{
		public IRegisterSet CurrentRegisterSet { get; private set; }
		public IRegisterSet[] RegisterSets { get; private set; }
		public IDynamicRegisterSet CustomRegisterSetProvider { get; private set; }

		private BmsRegister[] _registers;
		private int _setIndex;

		private int _index;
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
				throw new ArgumentNullException("callback");

			this._dev = dev ?? throw new ArgumentNullException("dev");
			_channel = (dev as BMSPlugin)?.Channel;
			this._callback = callback;
			_readMode = readMode;
			_progressMonitor = progressMonitor;
		}

		public bool Start(params IRegisterSet[] registerSets)
		{
			RegisterSets = registerSets;

			// A single dynamic set is replaced by its custom register sets, and the provider is
			// remembered so that SelectNextRegister can skip it.
			if (RegisterSets.Length == 1 && RegisterSets[0] is IDynamicRegisterSet)
			{
				CustomRegisterSetProvider = (IDynamicRegisterSet)RegisterSets[0];
				RegisterSets = ReflectionUtils.GetCustomRegisterSets(CustomRegisterSetProvider);
			}

			if (RegisterSets.Length == 0)
				return false;

			SetRegisterSet(0);

			return DoNextRegisterSet(null);
		}

		private bool DoNextRegisterSet(ISBSResponse resp)
		{
			// A custom set is prepared first and starts polling from CustomRegisterSetPrepared;
			// any other set starts polling at once.
			return (CurrentRegisterSet as ICustomRegisterSet)?.PrepareRegisterSetReadout(CustomRegisterSetPrepared) ?? PollNextRegister(resp);
		}

		private void SetRegisterSet(int index)
		{
			_index = 0;
			_setIndex = index;
			CurrentRegisterSet = RegisterSets[index];
			_registers = ReflectionUtils.GetRegisters(CurrentRegisterSet);
		}

		private void CustomRegisterSetPrepared(object sender, ISBSResponse args)
		{
			var suc = args.Success;

			PollNextRegister(args);
		}

		private bool PollNextRegister(ISBSResponse resp)
		{
			// A false return from Read means no read was started, so the walk advances
			// synchronously; true means RegisterReadFinished will continue it. Running out of
			// registers moves the walk on to the next set.
			while (!_registers[_index].Read(_readMode, RegisterReadFinished))
				if (!SelectNextRegister())
					return PollNextRegisterSet(resp);

			return true;
		}

		private void RegisterReadFinished(object sender, ISBSResponse args)
		{
			var res = args.Success;

			// A failure ends the walk only on the first register of a set, where it is logged and
			// reported; failures on later registers simply move on.
			if (!res && _index == 0)
			{
				var err =
					$"Failed to read register: {_registers[_index].Register} - {_registers[_index].Name}";

				_channel.LogDebug(Source.BMSCommunication, err);
				_callback(this, args);
				return;
			}

			if (!TryEnumerateRegisterSet())
				PollNext(args);
		}

		private bool TryEnumerateRegisterSet()
		{
			if (!(_registers[_index] is IRegisterSet rset))
				return false;
			// The child walker reports to RegisterSetFinished, which resumes this walker at the
			// next register.
			_recursiveResolving = new RegisterWalker(_dev, _readMode, RegisterSetFinished);
			// Start returns false when the nested set is dynamic and has no custom sets, and the
			// caller then continues directly with PollNext.
			return _recursiveResolving.Start(rset);
		}

		private void PollNext(ISBSResponse response)
		{
			if (SelectNextRegister())
				PollNextRegister(response);
			else
				PollNextRegisterSet(response);
		}

		private bool SelectNextRegister()
		{
			while (++_index < _registers.Length)
			{
				if (_registers[_index] != CustomRegisterSetProvider)
					return true;
			}

			return false;
		}

		private void RegisterSetFinished(object sender, ISBSResponse args)
		{
			_recursiveResolving = null;
			var suc = args.Success;
			PollNext(args);
		}

		private bool PollNextRegisterSet(ISBSResponse result)
		{
			// With two sets, finishing the last register of set 0 switches to set 1 with the
			// register index reset to 0; finishing set 1 falls through to the final report.
			if (++_setIndex < RegisterSets.Length)
			{
				SetRegisterSet(_setIndex);
				return DoNextRegisterSet(result);
			}

			// The callback is cleared after use, so reaching the end again does not report twice.
			_callback?.Invoke(this, result);
			_callback = null;
			return true;
		}
	}
}
