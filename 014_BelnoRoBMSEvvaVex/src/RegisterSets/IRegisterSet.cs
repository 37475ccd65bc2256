/*
 * Lists the BMS register command codes and the interfaces through which register sets expose their
 * parts.
 */
using System;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.EvvaVex.RegisterSets
{
	/// <summary>
	/// Codes are cast to byte for BMSRead and BMSWrite, so every value has to fit in one byte.
	/// </summary>
	public enum Registers
	{
		/// <summary>
		/// Code 0, which EventLogReader writes to when resetting the log pointer.
		/// </summary>
		ManufacturerAccess = 0,
		RemainingCapacityAlarm = 0x01,
		RemainingTimeAlarm = 0x02,
		BatteryMode = 0x03,
		AtRate = 0x04,
		AtRateTimeToFull = 0x05,
		AtRateTimeToEmpty = 0x06,
		AtRateOk = 0x07,
		Temperature = 0x08,
		Voltage = 0x09,
		Current = 0x0a,
		AverageCurrent = 0x0b,
		MaxError = 0x0c,
		RelativeStateOfCharge = 0x0d,
		AbsoluteStateOfCharge = 0x0e,
		RemainingCapacity = 0x0f,
		FullChargeCapacity = 0x10,
		RunTimeToEmpty = 0x11,
		AverageTimeToEmpty = 0x12,
		AverageTimeToFull = 0x13,
		ChargingCurrent = 0x14,
		ChargingVoltage = 0x15,
		BmsStatus = 0x16,
		CycleCount = 0x17,
		DesignCapacity = 0x18,
		DesignVoltage = 0x19,
		BmsVersion = 0x1A,
		ManufactureDate = 0x1B,
		SerialNumber = 0x1C,
		ManufacturerName = 0x20,
		DeviceName = 0x21,
		DeviceChemistry = 0x22,
		ManufacturerData = 0x23,
		BatteryInformation = 0x24,
		CellVoltages1 = 0x25,
		CellVoltages2 = 0x26,
		NtcTemperatures = 0x27,
		BatterySeries = 0x3C,
		EnterFactoryMode = 0x50,
		LeaveFactoryMode = 0x52,
		LogData = 0x55,
	}

	internal interface IDynamicRegisterSet : IRegisterSet
	{
		string DynamicTagFormat { get; }
		void CreateStorageArray(int count);
		IRegisterSet [] DynamicRegisterSets { get; }

	}

	internal interface ICustomRegisterSet : IRegisterSet
	{
		bool PrepareRegisterSetReadout(Action<object, ISBSResponse> ready);
	}

	/// <summary>
	/// GetRegisterSets yields the sets that make up the implementer; EventLogReader returns an
	/// array holding only itself.
	/// </summary>
	public interface IRegisterSet
	{
		IRegisterSet[] GetRegisterSets { get; }

	}
}
