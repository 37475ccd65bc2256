namespace BelnoRo.Devices.BA750.Communication
{
	/// <summary>
	/// Status of the version 2 (V180) discharger firmware, which also tells whether the last set
	/// current has been applied. No inverter driver of BelnoRo.Devices.Inverters answers with it.
	/// </summary>
	internal class DischargerStatus180
	{
		internal bool HasBeenApplied { get; }
	}
}
