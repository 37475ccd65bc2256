using System;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	/// <summary>
	/// Base of the EvvaVex registers: read and written through the parent device, which frames
	/// them as SBS words or blocks. ReadMode holds the reads and displays the register takes part in.
	/// </summary>
	[Serializable]
	public abstract class BmsRegister : ISbsRegister
	{
		private const string DefaultString = "--- not collected ---";

		private readonly Registers _register;
		private int _retryCount;
		private Action<object, ISBSResponse> _callback;

		protected BmsRegister(IParentDevice dev, Registers reg, ReadMode mode, string name)
		{
			Parent = dev;
			_register = reg;
			ReadMode = mode;
			Name = name;
		}

		public abstract byte Length { get; }
		public string Name { get; }
		public byte Register => _register.GetAddress();
		public ReadMode ReadMode { get; }
		public byte[] RawReadValue { get; private set; }
		public byte[] RawWriteValue { get; private set; }
		public IParentDevice Parent { get; }

		/// <summary>
		/// Reads the register when it takes part in every bit of the read mode; false when it does
		/// not or when the read could not be started.
		/// </summary>
		public bool Read(ReadMode mode, Action<object, ISBSResponse> callback)
		{
			return (ReadMode & mode) == mode && Read(callback);
		}

		public bool Read(Action<object, ISBSResponse> callback)
		{
			_callback = callback ?? throw new ArgumentNullException(nameof(callback));
			_retryCount = EvvaVex.MaximumRetryCount;
			return Parent.Read(this, ReceivedBytes);
		}

		/// <summary>
		/// A failed read, a bad PEC or a value that does not parse is read again until the retries
		/// run out; then the last response is reported.
		/// </summary>
		private void ReceivedBytes(object sender, ISBSResponse response)
		{
			if (response.Success && Parent.Validate(response) && TryParse(response.Data))
			{
				RawReadValue = response.Data;
				ReportBack(response);
			}
			else if (--_retryCount <= 0 || !Parent.Read(this, ReceivedBytes))
			{
				ReportBack(response);
			}
		}

		public bool Write(byte[] value, Action<object, ISBSResponse> callback)
		{
			RawWriteValue = value ?? throw new ArgumentNullException(nameof(value));
			_callback = callback ?? throw new ArgumentNullException(nameof(callback));
			return Parent.Write(this, (sender, response) => ReportBack(response));
		}

		private void ReportBack(ISBSResponse response)
		{
			var callback = _callback;
			_callback = null;
			callback?.Invoke(this, response);
		}

		protected abstract bool TryParse(byte[] data);

		/// <summary>
		/// The raw bytes last read, as base64, so that the stored value is parsed again like a read.
		/// A register never read throws here and is left out of the export.
		/// </summary>
		public string Serialize()
		{
			return Convert.ToBase64String(RawReadValue);
		}

		public virtual void Deserialize(string value)
		{
			var data = Convert.FromBase64String(value);
			if (TryParse(data))
				RawReadValue = data;
		}

		public virtual void MakeReadable(out string name, out string value)
		{
			name = Name;
			value = PrintableValue;
		}

		public string PrintableValue
		{
			get
			{
				try
				{
					return RawReadValue == null ? DefaultString : ToString();
				}
				catch (Exception)
				{
					return DefaultString;
				}
			}
		}
	}

	/// <summary>
	/// A register holding one parsed value, which it also offers as dynamic data under the
	/// identifier it is given.
	/// </summary>
	[Serializable]
	public abstract class BmsRegister<T> : BmsRegister, IDynamicDataSource<BmsDynamicDataProvider.DynamicIdentifier>
	{
		protected BmsRegister(IParentDevice dev, Registers reg, ReadMode mode, string name)
			: base(dev, reg, mode, name)
		{
		}

		public T Value { get; set; }

		public static implicit operator T(BmsRegister<T> reg)
		{
			return reg.Value;
		}

		public BmsDynamicDataProvider.DynamicIdentifier Identifier
		{
			set { DynamicDataID = (int)value; }
		}

		public int DynamicDataID { get; private set; }

		public double DynamicDataValue => Convert.ToDouble(Value);

		protected override bool TryParse(byte[] data)
		{
			try
			{
				Value = _TryParse(data);
			}
			catch (Exception)
			{
				return false;
			}
			return true;
		}

		protected abstract T _TryParse(byte[] data);
	}
}
