/*
 * Holds the five registers polled in ReadMode.Tracking. Each one is tagged with an identifier from
 * BmsDynamicDataProvider.DynamicIdentifier. CreateDynamicData turns their current values into
 * dynamic data described by the owning Briletec's DataDescription, so the registers must be read
 * before it is called.
 */
using System;
using System.Collections.Generic;
using BelnoRo.BMS.Briletec.RegisterTypes;
using BelnoRo.Core.Data.Dynamics;
using static BelnoRo.BMS.Briletec.RegisterSets.Registers;
using static BelnoRo.Core.Plugins.ReadMode;

namespace BelnoRo.BMS.Briletec.RegisterSets
{
  /// <summary>
  /// Defines the register layout for BMS tracking tests.
  /// </summary>
  [Serializable]
  public class BmsTrackingRegisterSet : IRegisterSet
  {
    #region fields

    /// <summary>
    /// Owner whose DataDescription is passed along when the dynamic data is created.
    /// </summary>
    private readonly Briletec _bms;

    #endregion

    #region registers

    public AmpereRegister Current;
    public TemperatureRegister Temperature;
    public VoltageRegister Voltage;

    public CapacityRegister RemainingCapacity;
    public PercentageRegister StateOfCharge;
    #endregion

    #region construction
    public BmsTrackingRegisterSet(Briletec bms)
    {
      _bms = bms;

      Current = new AmpereRegister(Registers.Current, Tracking, Resource.Current) { Identifier = BmsDynamicDataProvider.DynamicIdentifier.Current };
      Temperature = new TemperatureRegister(Registers.Temperature, Tracking, Resource.Temperature) { Identifier = BmsDynamicDataProvider.DynamicIdentifier.Temperature };
      Voltage = new VoltageRegister(Registers.Voltage, Tracking, Resource.Voltage) { Identifier = BmsDynamicDataProvider.DynamicIdentifier.Voltage };

      RemainingCapacity = new CapacityRegister(Registers.RemainingCapacity, Tracking, Resource.RemainingCapacityAh) { Identifier = BmsDynamicDataProvider.DynamicIdentifier.Remaining };
      // Reads the RelativeStateOfCharge address (0x0D) through the static using of Registers, but
      // exposes it as StateOfCharge.
      StateOfCharge = new PercentageRegister(RelativeStateOfCharge, Tracking, Resource.RelativeStateOfCharge) { Identifier = BmsDynamicDataProvider.DynamicIdentifier.StateOfCharge };
    }

    #endregion

    #region interface impl.

    internal IRegisterSet[] GetRegisterSets
    {
      get { return new IRegisterSet[] { this }; }
    }

    internal List<IDynamicData> CreateDynamicData()
    {
      // This array order, not the field order, is the order handed to CreateFromOriginValues.
      var data = new IDynamicDataSource[] { Voltage, Current, Temperature, RemainingCapacity, StateOfCharge };
      // Divides the stored value in place, so each further call divides it by 1000 again.
      Current.Value /= 1000; // convert to ampere
      return DynamicData.CreateFromOriginValues(_bms.DataDescription, data);
    }
    #endregion
  }
}
