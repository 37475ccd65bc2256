/*
 * Holds one set of idle readings (time, battery and circuit voltages and a fast-change flag) in
 * atomic fields that can be read and written from several threads. Every property goes through
 * Validate(true), so use after the object has gone back to the pool throws unless it is marked
 * serialized. New runs while the object is still invalid and resets all fields before reuse.
 */
using BelnoRo.Core.Atomics;

namespace BelnoRo.Core.Data
{
	public class IdleData : APoolable, IIdleData
	{
		#region Atomix Types
		private readonly AtomicULong _timeMs = new AtomicULong();
		private readonly AtomicDouble _vBatUnLoad = new AtomicDouble();
		private readonly AtomicDouble _vBooster = new AtomicDouble();
		private readonly AtomicDouble _vDac = new AtomicDouble();
		private readonly AtomicDouble _vHighDischargerVoltage = new AtomicDouble();
		private readonly AtomicDouble _vLowDischargerVoltage = new AtomicDouble();
		private readonly AtomicBool _fastChange = new AtomicBool();
		#endregion

		public ulong TimeMS
		{
			get { Validate(true); return (ulong)_timeMs; }
			set { Validate(true); _timeMs.Set(value); }
		}

		public double VBat
		{
			get { Validate(true); return (double)_vBatUnLoad; }
			set { Validate(true); _vBatUnLoad.Set(value); }
		}

		public double BoosterVoltage
		{
			get { Validate(true); return (double)_vBooster; }
			set { Validate(true); _vBooster.Set(value); }
		}

		public double DacOutputVoltage
		{
			get { Validate(true); return (double)_vDac; }
			set { Validate(true); _vDac.Set(value); }
		}

		public double HighDischargerVoltage
		{
			get { Validate(true); return (double)_vHighDischargerVoltage; }
			set { Validate(true); _vHighDischargerVoltage.Set(value); }
		}

		public double LowDischargerVoltage
		{
			get { Validate(true); return (double)_vLowDischargerVoltage; }
			set { Validate(true); _vLowDischargerVoltage.Set(value); }
		}

		public bool FastChange
		{
			get { Validate(true); return (bool)_fastChange; }
			set { Validate(true); _fastChange.Set(value); }
		}

		/// <summary>
		/// The same for every instance; it is not stored in a field and not reset.
		/// </summary>
		public DataSource Source => DataSource.MeasurementPCB;

		public override void New()
		{
			Validate(false);
			_timeMs.Reset();
			_vBatUnLoad.Reset();
			_vBooster.Reset();
			_vDac.Reset();
			_vHighDischargerVoltage.Reset();
			_vLowDischargerVoltage.Reset();
			_fastChange.Reset();
		}

		public override void Delete()
		{
			Validate(false);
		}

		public override string ToString()
		{
			// Reads through the validated getters, so formatting an object already returned to the
			// pool throws.
			return Utils.Format("IdleData: VBat ({0}) - VBooster ({1})", this.VBat, this.BoosterVoltage);
		}
	}
}
