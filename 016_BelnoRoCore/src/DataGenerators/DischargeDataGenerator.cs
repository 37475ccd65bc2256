/*
 * Simulates a battery discharger: each GetData maps the capacity drawn so far onto a fixed
 * discharge curve scaled to the charge voltage, subtracts a resistive drop for the active current
 * and passes the result to the base accumulation. SetDischargeCurrent only stages a current. It
 * becomes active after the next sample is filled, and the constructor's callback runs at that
 * point.
 */
using BelnoRo.Core.Data;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logging;
using System;

namespace BelnoRo.Core.DataGenerators
{
	public class DischargeDataGenerator : DataGenerator
	{
		private struct EmuData
		{
			public double Time;
			public double Value;
		}

		private const double MinimumVoltage = 5;
        private const int ImpedanceDevider = 4;

        /// <summary>
        /// Times must strictly rise because Interpolate divides by the gap between neighbours. The
        /// entry just past 1 drops to 0, so drawing beyond rated capacity reads 0 V.
        /// </summary>
        private readonly EmuData[] _emuVolts = new EmuData[]
		{
			new EmuData { Time = 0.0001429, Value = 1.2249664},
			new EmuData { Time = 0.0029543, Value = 1.197356},
			new EmuData { Time = 0.0060773, Value = 1.1932089},
			new EmuData { Time = 0.0095072, Value = 1.1905933},
			new EmuData { Time = 0.0190355, Value = 1.183932},
			new EmuData { Time = 0.0476156, Value = 1.1725681},
			new EmuData { Time = 0.0761863, Value = 1.1632571},
			new EmuData { Time = 0.1047618, Value = 1.1536021},
			new EmuData { Time = 0.1333302, Value = 1.144235},
			new EmuData { Time = 0.1523844, Value = 1.1381588},
			new EmuData { Time = 0.2762191, Value = 1.1018662},
			new EmuData { Time = 0.3333583, Value = 1.088373},
			new EmuData { Time = 0.3714363, Value = 1.0795882},
			new EmuData { Time = 0.4285754, Value = 1.0692308},
			new EmuData { Time = 0.4381037, Value = 1.0671968},
			new EmuData { Time = 0.4476296, Value = 1.0655602},
			new EmuData { Time = 0.5143018, Value = 1.0553929},
			new EmuData { Time = 0.5809809, Value = 1.0466547},
			new EmuData { Time = 0.6381365, Value = 1.0386024},
			new EmuData { Time = 0.6476531, Value = 1.0376177},
			new EmuData { Time = 0.7143299, Value = 1.0269541},
			new EmuData { Time = 0.7524266, Value = 1.0202176},
			new EmuData { Time = 0.781002, Value = 1.01125},
			new EmuData { Time = 0.8095728, Value = 1.0012096},
			new EmuData { Time = 0.8381225, Value = 0.9922302},
			new EmuData { Time = 0.8666979, Value = 0.9795357},
			new EmuData { Time = 0.8952616, Value = 0.9569782},
			new EmuData { Time = 0.9238066, Value = 0.9110194},
			new EmuData { Time = 0.9523891, Value = 0.8535558},
			new EmuData { Time = 0.9809528, Value = 0.7930495},
			new EmuData { Time = 1.0000000, Value = 0.7291667},
			new EmuData { Time = 1.0000100, Value = 0.0000000},
		};

		private event Action CurrentApplied;

		private double _newCurrent;
		private double _current;

		public DischargeDataGenerator(DemoParameters parameters, Action currentApplied) 
			: base(parameters)
		{
			if (currentApplied == null)
			{
				throw new ArgumentNullException(nameof(currentApplied));
			}

			CurrentApplied = currentApplied;
		}

		/// <summary>
		/// Returns true when the staged value differs from the active one, meaning the next GetData
		/// will switch current and fire the callback.
		/// </summary>
		public bool SetDischargeCurrent(double newCurrent)
		{
			_newCurrent = newCurrent;
			return Math.Abs(newCurrent - _current) > 1.0e-6;
		}

		public IDischargerData GetData()
		{
			// The sample is filled before the switch, so a staged current first appears in the
			// following sample.
			DischargerData data = ObjectPool.New<DischargerData>();
			FillDischargerData(data);
			UpdateDischargeCurrent();
			return data;
		}

		private void FillDischargerData(DischargerData data)
		{
			// Maps the curve's first value to ChargeVoltage.
			double multiplication = Parameters.ChargeVoltage / _emuVolts[0].Value;
			
			data.TimeMS = TimeMS;
			// Uses RunningCapacity before UpdateAhWh adds this sample, so the voltage reflects the
			// state after the previous sample.
			data.VBatUnLoad = GetValueByCapacity(RunningCapacity / Parameters.RatedCapacity) * multiplication;
			data.VBatLoad = data.VBatUnLoad - Parameters.RatedImpedance / ImpedanceDevider / 1000 * _current;
			if (data.VBatLoad < 0)
				data.VBatLoad = 0;
			// At or below MinimumVoltage the reported current is 0, so UpdateAhWh stops
			// accumulating while SteerCurrent still shows the requested value.
			data.DischargeCurrent = (data.VBatLoad > MinimumVoltage) ? _current : 0;
			data.SteerCurrent = _current;
			data.Impedance = Parameters.RatedImpedance / ImpedanceDevider;
	        UpdateAhWh(data.VBatLoad, data.DischargeCurrent);
			data.Capacity_Ah = RunningCapacity;
			data.Energy_Wh = RunningEnergy;
		}

		private void UpdateDischargeCurrent()
		{
			if (Math.Abs(_newCurrent - _current) < 1.0e-6)
			{
				return;
			}

			_current = _newCurrent;
			CurrentApplied?.Invoke();
		}

		private static double Interpolate(double x0, double y0, double x1, double y1, double x)
		{
			return y0 * (x - x1) / (x0 - x1) + y1 * (x - x0) / (x1 - x0);
		}

	    /// <summary>
	    /// Stops at the first entry from index 1 whose Time is not below the input and interpolates
	    /// with its predecessor. For example, 0.5 uses the points at 0.4476296 and 0.5143018 and
	    /// gives about 1.0576; inputs below the second entry extrapolate from the first two.
	    /// </summary>
	    private double GetValueByCapacity(double time)
		{
			int i = 1;
			for (; i < _emuVolts.Length && (_emuVolts[i].Time) < time; ++i)
			{
				// If the input is past the last entry, this returns that entry's value, 0, rather
				// than indexing past the end of the array.
				if ((i + 1) >= _emuVolts.Length)
				{
					return _emuVolts[i].Value;
				}
			}

			return Interpolate(_emuVolts[i - 1].Time, _emuVolts[i - 1].Value, _emuVolts[i].Time, _emuVolts[i].Value, time);
		}
	}
}
