using System;
using System.Globalization;
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.Briletec.RegisterTypes
{
  /// <summary>
  /// Base of the Briletec registers: the address, the read modes the register takes part in and
  /// its label. It reads itself from the BMS channel and tells the caller how the read went.
  /// </summary>
  [Serializable]
  public abstract class BmsRegister
  {
    private const string DefaultString = "--- not collected ---";

    protected BmsRegister(Registers reg, ReadMode mode, string name)
    {
      Register = reg;
      ReadMode = mode;
      Name = name;
    }

    public Registers Register { get; }
    public ReadMode ReadMode { get; }
    public string Name { get; }
    public abstract byte Length { get; }

    /// <summary>
    /// True once a value has been set, by a read, a stored value or the register itself.
    /// </summary>
    protected bool Collected { get; set; }

    /// <summary>
    /// Reads the register when it takes part in every bit of the read mode. False when it does not
    /// or when the channel could not start the read; otherwise ready gets the response, with
    /// success only when the data parsed.
    /// </summary>
    public bool ReadRegister(IBMSChannel channel, ReadMode mode, EventHandler<BmsRegisterReadArgs> ready)
    {
      if ((ReadMode & mode) != mode)
        return false;
      return channel.BMSRead(Briletec.BmsChannelConfiguration, Register.GetAddress(), Length, (sender, resp) =>
      {
        var success = resp != null && resp.Success && TryParse(resp.Data);
        ready(this, new BmsRegisterReadArgs(resp, success));
      });
    }

    protected abstract bool TryParse(byte[] data);

    /// <summary>
    /// The value as invariant text; a register never collected throws, so the Exporter leaves it
    /// out.
    /// </summary>
    public abstract string Serialize();

    public abstract void Deserialize(string value);

    public virtual void MakeReadable(out string name, out string value)
    {
      name = Name;
      try
      {
        value = Collected ? ToString() : DefaultString;
      }
      catch (Exception)
      {
        value = DefaultString;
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
    protected BmsRegister(Registers reg, ReadMode mode, string name) : base(reg, mode, name) { }

    private T _value;

    public T Value
    {
      get { return _value; }
      set
      {
        _value = value;
        Collected = true;
      }
    }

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

    /// <summary>
    /// Value is replaced only when parsing succeeds.
    /// </summary>
    protected override bool TryParse(byte[] data)
    {
      try
      {
        Value = _TryParse(data);
        return true;
      }
      catch (Exception)
      {
        return false;
      }
    }

    protected abstract T _TryParse(byte[] data);

    protected abstract byte[] Compose(T value);

    public override string Serialize()
    {
      if (!Collected)
        throw new InvalidOperationException(Name + " was not collected");
      return Convert.ToString(Value, CultureInfo.InvariantCulture);
    }

    public override void Deserialize(string value)
    {
      Value = (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
    }
  }
}
