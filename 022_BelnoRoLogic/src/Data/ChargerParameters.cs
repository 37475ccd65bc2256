using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Properties;
using BelnoRo.Text;

namespace BelnoRo.Logic.Data
{
	/// <summary>
	/// Charger settings with tolerances and picture. Fields are volatile so single reads and writes
	/// are seen across threads; the TimeSpan and picture fields are not volatile.
	/// </summary>
	[Serializable]
	public class ChargerParameters : IChargerParameters, IEquatable<ChargerParameters>
	{
		/// <summary>
		/// Increase this number when you Add/Remove a property or change
		/// the operation of one. It will prevent Serializable from loading
		/// a object created by an older data version.
		/// </summary>
		private volatile int _dataVersion = 3;

		/// <summary>
		/// The name of the battery
		/// </summary>
		private volatile string _modelName;

		/// <summary>
		/// Battery barcode search string
		/// </summary>
		private volatile string _barCodeMatch;

		/// <summary>
		/// Does the battery contain a charger itself and no external charger is used?
		/// </summary>
		private volatile bool _batteryHasIntegratedCharger;

		/// <summary>
		/// The rated or preferred charger current
		/// </summary>
		private volatile float _ratedCurrent;

		/// <summary>
		/// The nominal battery voltage (ie. 14.4V)
		/// </summary>
		private volatile float _nominalVoltage;

		/// <summary>
		/// The battery charger voltage
		/// </summary>
		private volatile float _outputVoltage;

		/// <summary>
		/// The lower and upper tolerance boundary of <see cref="_outputVoltage"/>
		/// [%]
		/// </summary>
		private volatile float _outputVoltageTolerance;

		/// <summary>
		/// Upper tolerance of the current draw in [%]
		/// </summary>
		private volatile float _nominalCurrentTolerance;

		/// <summary>
		/// Is the Charge Duration set manualy by the chargers owner?
		/// </summary>
		// ReSharper disable once InconsistentNaming
		private volatile bool _manualSetChargeDuration;

		/// <summary>
		/// Maximum battery charge duration in TimeSpan
		/// </summary>
		private TimeSpan _maximumChargeDuration;

		/// <summary>
		/// Picture of the battery.
		/// Serialized as Byte Array.
		/// </summary>
		private byte[] _rawPicture;

		#region Ctor

		/// <summary>
		/// Default c'tor
		/// </summary>
		public ChargerParameters()
		{
			// Reset clears the name to empty, so the name is assigned only after it.
			Reset();
			_modelName = Strings.strDefault;
		}

		public ChargerParameters(string name)
		{
			Reset();
			_modelName = name;
		}

		public void Reset()
		{
			_modelName = "";
			_barCodeMatch = "";
			_batteryHasIntegratedCharger = false;
			_ratedCurrent = 2;
			_nominalVoltage = 0;
			_outputVoltage = 0;
			_outputVoltageTolerance = 5;
			_nominalCurrentTolerance = 30;
			_manualSetChargeDuration = false;
			// 10000000 ticks is one second, because one tick is 100 ns.
			_maximumChargeDuration = new TimeSpan(10000000);
			// Setting the default image through Picture leaves _rawPicture null, so HasCustomImage
			// stays false.
			Picture = Resources.DefaultChargerImage;
		}

		#endregion

		/// <summary>
		/// Widens the tolerances to 100 %, so the voltage window becomes 0 to 120 V for the 60 V
		/// output and the current limit becomes 40 A for 20 A.
		/// </summary>
		public void MakeNoneValidateCharger()
		{
			_ratedCurrent = 20;            
			_nominalVoltage = 60; 
			_outputVoltage  = 60;     
			_outputVoltageTolerance = 100;
			_nominalCurrentTolerance = 100;            
		}

		/// <summary>
		/// Version level of the object data. To make deserializable from different serializations
		/// </summary>
		public int DataVersion
		{
			get { return _dataVersion;}
			set{ _dataVersion = value;}
		}

		/// <summary>
		/// The name of the battery
		/// </summary>
		public string ModelName
		{
			get { return _modelName; }
			set { _modelName = value; }
		}

		/// <summary>
		/// Battery barcode search string
		/// </summary>
		public string BarCodeMatch
		{
			get { return _barCodeMatch; }
			set { _barCodeMatch = value; }
		}

		/// <summary>
		/// The rated or preferred charger current
		/// </summary>
		public float RatedCurrent
		{
			get { return _ratedCurrent; }
			set { _ratedCurrent = value; }
		}

		/// <summary>
		/// Does the battery contains a charger itself and no external charger is used?
		/// </summary>
		public bool BatteryHasIntegratedCharger
		{
			get { return _batteryHasIntegratedCharger;}
			set { _batteryHasIntegratedCharger = value; }
		}

		/// <summary>
		/// The nominal battery voltage (ie. 14.4V)
		/// </summary>
		public float NominalVoltage
		{
			get { return _nominalVoltage; }
			set { _nominalVoltage = value; }
		}

		/// <summary>
		/// The battery charger voltage
		/// </summary>
		public float OutputVoltage
		{
			get { return _outputVoltage; }
			set { _outputVoltage = value; }
		}

		/// <summary>
		/// Maximum battery charge duration in TimeSpan
		/// </summary>
		[XmlIgnore]
		public TimeSpan MaxiumChargeDuration
		{
			get
			{
				return _maximumChargeDuration;				
			}
			set { _maximumChargeDuration = value; }
		}

		/// <summary>
		/// Serialization Property of <see cref="MaxiumChargeDuration"/>
		/// as the system <see cref="TimeSpan"/> is sadly not serializable.
		/// </summary>
		public long SaveMaxiumChargeDuration
		{
			get
			{
				// Stored as ticks, so saving and loading a value gives the same duration.
				return _maximumChargeDuration.Ticks;
			}
			set { _maximumChargeDuration = new TimeSpan(value); }
		}

		/// <summary>
		/// Is the Charge Duration set manualy by the chargers owner?
		/// </summary>
		// ReSharper disable once InconsistentNaming
		public bool ManualSetChargeDuration
		{
			get { return _manualSetChargeDuration; }
			set { _manualSetChargeDuration = value; }
		}

		/// <summary>
		/// Upper and Lower tolerance for <see cref="OutputVoltage"/>
		/// [%]
		/// </summary>
		public float ChargerOutputVoltageErrorTolerance
		{
			get { return _outputVoltageTolerance; }
			set { _outputVoltageTolerance = value; }
		}

		/// <summary>
		/// Upper tolerance of the current draw in [%]
		/// </summary>
		public float NominalCurrentTolerance
		{
			get { return _nominalCurrentTolerance; }
			set { _nominalCurrentTolerance = value; }
		}

		/// <summary>
		/// Picture of the battery.
		/// </summary>
		[XmlIgnore]
		public Image Picture
		{
			get
			{
				try
				{
					// A null buffer stands for the default image.
					if (_rawPicture == null) return Resources.DefaultChargerImage;

					// The stream is not disposed, because GDI+ needs it alive for the lifetime of
					// the returned image.
					var stream = new MemoryStream(_rawPicture);
					return Image.FromStream(stream);
				}
				catch (Exception)
				{
					// Undecodable bytes yield null, not the default image.
					return null;
				}
			}
			set
			{
				try
				{
					// An image equal to the default one is stored as null, so only custom pictures
					// are serialized.
					if (value != null && !Utils.EqualImages(Resources.DefaultChargerImage, value))
					{
						var c = System.ComponentModel.TypeDescriptor.GetConverter(value.GetType());
						_rawPicture = (byte[]) c.ConvertTo(value, typeof(byte[]));
					}
					else
					{
						_rawPicture = null;
					}
				}
				catch (InvalidOperationException)
				{
				}
			}
		}

		/// <summary>
		/// Raw serialization property.
		/// </summary>
		[XmlElement("Picture")]
		public byte[] ImageByteArray
		{
			get { return _rawPicture; }
			set { _rawPicture = value; }
		}

		/// <summary>
		/// Did someone create his own picture or is it still the default image?
		/// </summary>
		public bool HasCustomImage => _rawPicture != null;

		#region Methods

		/// <summary>
		/// Calculates the average charge time based on the battery capacity and the
		/// the rated current of this charger.
		/// </summary>
		/// <param name="capacity">The battery capacity</param>
		/// <param name="current">Optional if you wanna calc the time on different current</param>
		/// <returns>Average time duration to charge the battery</returns>
		public TimeSpan CalculateAverageChargeTime(float capacity, float current = -1)
		{
			// A negative current means use the rated current. Zero is a real value and skips the
			// calculation.
			var c = current >= 0 ? current : _ratedCurrent;
			var r = _maximumChargeDuration;

			if (c > 0)
			{                
				// Estimate is twice capacity divided by current, in hours. For example, 10 Ah at 3
				// A gives 6.67 h, which is 6 h 40 min.
				var val = (capacity/c)*2;
				var hours = Math.Floor(val);
				// Days are computed before hours are reduced modulo 24. For example, 50 h gives 2
				// days and 2 h.
				var days = hours / 24;
				var minutes = Math.Round((val - hours) * 60);
				hours %= 24;
			    
				// NaN from 0/0 keeps the stored duration.
				if(!double.IsNaN(val)) r = new TimeSpan((int) days, (int) hours, (int) minutes, 0);
			}

			// The stored duration is updated only for the rated-current case and only when it was
			// not set by hand.
			if (!_manualSetChargeDuration && current < 0)
				_maximumChargeDuration = r;

			return r;
		}

		/// <summary>
		/// Calcs the lower limit of the wished charger output voltage as the
		/// <see cref="OutputVoltage"/> is just a rated one.
		/// </summary>
		/// <return>Lower limit of the output voltage</return>
		public float GetLowerLimitChargeVoltage()
		{
			// For example, 14.4 V with 5 % tolerance gives 13.68 V.
			return _outputVoltage*((100f - _outputVoltageTolerance)/100f);
		}

		public float GetUpperLimitChargeVoltage()
		{
			return _outputVoltage*((100f + _outputVoltageTolerance)/100f);
		}

		/// <summary>
		/// Calcs the upper value of the nominal current [A]
		/// </summary>
		/// <return>Upper limit of the current</return>
		public float GetUpperLimitChargeCurrent()
		{
			// For example, 2 A with 30 % tolerance gives 2.6 A.
			return _ratedCurrent*((100f + _nominalCurrentTolerance)/100f);
		}

		public bool Equals(ChargerParameters p)
		{
			if (p == null)
				return false;

			// Floats are compared within 0.0001. Picture buffers count as equal when both are
			// null, the same array, or equal byte for byte. Names must be non-null.
			if (_dataVersion == p._dataVersion &&
				_modelName.Equals(p._modelName) &&
				_barCodeMatch.Equals(p._barCodeMatch) &&
				Math.Abs(_nominalVoltage - p._nominalVoltage) < 0.0001 &&
				Math.Abs(_ratedCurrent - p._ratedCurrent) < 0.0001 &&
				Math.Abs(_outputVoltage - p._outputVoltage) < 0.0001 &&
				Math.Abs(_outputVoltageTolerance - p._outputVoltageTolerance) < 0.0001 &&
				Math.Abs(_nominalCurrentTolerance - p._nominalCurrentTolerance) < 0.0001 &&
				_maximumChargeDuration.Equals(p._maximumChargeDuration) &&
				_manualSetChargeDuration == p._manualSetChargeDuration &&
				((_rawPicture == null && p._rawPicture == null) ||
				 (_rawPicture == p._rawPicture ||
				  _rawPicture != null && p._rawPicture != null && _rawPicture.SequenceEqual(p._rawPicture))) &&
				_batteryHasIntegratedCharger == p._batteryHasIntegratedCharger)
				return true;

			return false;
		}

		public override string ToString()
		{
			return _modelName;
		}
		#endregion

		public void Validate(DeviceRatings ratings)
		{
		}

		#region statics
		/// <summary>
		/// Used to generate a .DYT file parameter set as the .DYT standard
		/// is not quite compatible with our internal format.
		/// </summary>
		/// <param name="nominalVoltage"></param>
		/// <param name="batteryCapacity"></param>
		/// <param name="chargeCurrent"></param>
		/// <param name="chargeVoltage"></param>
		/// <param name="modification">Error tolerances for validation based on the calling locations</param>
		/// <returns></returns>
		public static ChargerParameters Generate(float nominalVoltage, float batteryCapacity, float chargeCurrent, float chargeVoltage, IToleranceModification modification)
		{
			var name = $"{Strings.CustomCharger} ({chargeVoltage}V - {chargeCurrent}A)";
			var cp = new ChargerParameters(name)
			{
				NominalVoltage = nominalVoltage,
				RatedCurrent = chargeCurrent,
				OutputVoltage = chargeVoltage,
				NominalCurrentTolerance = 30
			};

			// Without a modification the default 5 % voltage tolerance stays.
			if (modification != null)
				cp.ChargerOutputVoltageErrorTolerance = modification.ChargerVoltageTolerance;
            // A current is passed, so the stored duration is not changed inside the call, but it
            // is then set from the result.
            cp.MaxiumChargeDuration = cp.CalculateAverageChargeTime(batteryCapacity, chargeCurrent);
			return cp;
		}
		#endregion        
	}
}
