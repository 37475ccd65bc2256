/*
 * Bit flags for the battery mode register, plus the list of BMS operating modes.
 */
using System;

namespace BelnoRo.BMS.EvvaVex.RegisterTypes
{
	[Flags]
	public enum BatteryModeMask
	{
		InternalChargeController = 1,
		PrimaryBatterySupport = 2,

		ConditionFlag = 0x80,
		ChargeControllerEnabled = 0x100,
		PrimaryBattery = 0x200,
		AlarmMode = 0x2000,
		ChargeMode = 0x4000,
		CapacityMode = 0x8000,
	}	


	/// <summary>
	/// With no explicit values, the modes number from 0 in declared order: Bootloader is 0 and
	/// StorageDischarge is 14.
	/// </summary>
	public enum BmsMode
	{
		Bootloader,
		Initial,
		Transport,
		Discharging,
		SafetyPause,
		ChargingPre,
		ChargingFast,
		ChargingFinalStart,
		ChargingFinalRelax,
		ChargingFinalCheck,
		ChargingFinalOdd,
		ChargingFinalEven,
		ChargingTrickle,
		Storage,
		StorageDischarge
	}
}
