using System;
using BelnoRo.Core.LowLevelInterface;

namespace BelnoRo.Core.Data
{
	/// <summary>
	/// Holds the tester's calibration factors, scanned serial and tester revision, and converts
	/// them to and from the device memory byte layout written by GetBytes.
	/// </summary>
	public class CalibrationData : ICalibrationData, ICloneable<CalibrationData>
	{
		private const double DefaultCorrectionValue = 1;
		private const double FaultyCorrectionValue = 0;

		public CalibrationData Clone()
		{
			// Round-trips through the byte layout, so the copy holds only what GetBytes writes;
			// Version and Initialized are recomputed by Load.
			return new CalibrationData(_serialPrefix, _licensePrefix, GetBytes());
		}

		#region De/Constructor
		/// <summary>
		/// Initializes a new instance of the class with all correction factors set to 1
		/// </summary>
		public CalibrationData()
			: this(null, null, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the class with all correction factors set to 1
		/// </summary>
		/// <param name="serialPrefix"> SerialPrefix contains the value used for the old barcode method. Example: BCTII0000000001 starts with JALMETEC and the Serial is 0000000001</param>
		/// <param name="licensePrefix"> LicensePrefix contains the value used for the new barcode method. </param>
		public CalibrationData(string serialPrefix, string licensePrefix)
			: this(serialPrefix, licensePrefix, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="serialPrefix"> SerialPrefix contains the value used for the old barcode method. Example: BCTII0000000001 starts with JALMETEC and the Serial is 0000000001</param>
		/// <param name="licensePrefix"> LicensePrefix contains the value used for the new barcode method. </param>
		/// <param name="eepromData">The eeprom data.</param>
		/// <exception cref="System.ArgumentNullException"> is thrown when <c>eepromData</c> is <c>null</c>.</exception>
		public CalibrationData(string serialPrefix, string licensePrefix, byte[] eepromData)
		{
			// Reset runs before the prefixes are assigned so the factors start at 1 even when no
			// bytes are given.
			Reset();
			_serialPrefix = serialPrefix;
			_licensePrefix = licensePrefix;
			if (eepromData != null)
			{
				// Load calls Reset again, so nothing set before this point survives except the
				// prefixes.
				Load(eepromData);
			}
		}
		#endregion

		#region Object Stream
		readonly ObjectStream _byteStream = new ObjectStream();
		#endregion

		#region Reset
		public void Reset()
		{
			//to defined states
			_scannedSerial = "";
			ResetCalibrationValues();
			InternReset();
		}

		public void ResetCalibrationValues()
		{
			//factors
			_voltageFactorA = _voltageFactorB = _dischargeCurrentFactor = _chargeCurrentFactorA = _chargeCurrentFactorB = DefaultCorrectionValue;
			// Only Load sets Initialized to true, so any object built without memory bytes reports
			// false.
			Initialized = false;
		}

		/// <summary>
		/// Every setter calls this, so any edit marks the data as V3 and drops whatever the stream
		/// held from an earlier Load.
		/// </summary>
		void InternReset()
		{
			Version = CalibrationVersion.V3;
			_byteStream.Reset();
		}
		#endregion

		public CalibrationVersion Version { get; private set; }

		#region Voltage Correction Factors
		readonly string _serialPrefix;
		readonly string _licensePrefix;
		double _voltageFactorA;
		double _voltageFactorB;

		public double GetVoltageFactor(Channel channel)
		{
			switch (channel)
			{
				case Channel.A:
					return _voltageFactorA;
				case Channel.B:
					return _voltageFactorB;
				default:
					throw new NotSupportedException("This channel isn't included in the CalibrationData object");
			}
		}

		public void SetVoltageFactor(Channel channel, double voltageFactor)
		{
			switch (channel)
			{
				case Channel.A:
					VoltageFactorA = voltageFactor;
					break;
				case Channel.B:
					VoltageFactorB = voltageFactor;
					break;
				default:
					throw new NotSupportedException("This channel isn't included in the CalibrationData object");
			}
		}

		public double VoltageFactorA
		{
			get { return _voltageFactorA; }
			set
			{
				_voltageFactorA = value;
				InternReset();
			}
		}
		public double VoltageFactorB
		{
			get { return _voltageFactorB; }
			set
			{
				_voltageFactorB = value;
				InternReset();
			}
		}
		#endregion

		#region Discharge Current Correction Factor
		double _dischargeCurrentFactor;

		public double DischargeCurrentFactor
		{
			get { return _dischargeCurrentFactor; }
			set
			{
				_dischargeCurrentFactor = value;
				InternReset();
			}
		}
		#endregion

		#region Charge Current Correction Factor
		double _chargeCurrentFactorA;
		double _chargeCurrentFactorB;

		public double GetChargeCurrentFactor(Channel channel)
		{
			switch (channel)
			{
				case Channel.A:
					return _chargeCurrentFactorA;
				case Channel.B:
					return _chargeCurrentFactorB;
				default:
					throw new NotSupportedException("This channel isn't included in the CalibrationData object");
			}
		}

		public void SetChargeCurrentFactor(Channel channel, double currentFactor)
		{
			switch (channel)
			{
				case Channel.A:
					ChargeCurrentFactorA = currentFactor;
					break;
				case Channel.B:
					ChargeCurrentFactorB = currentFactor;
					break;
				default:
					throw new NotSupportedException("This channel isn't included in the CalibrationData object");
			}
		}

		public double ChargeCurrentFactorA
		{
			get { return _chargeCurrentFactorA; }
			set
			{
				_chargeCurrentFactorA = value;
				InternReset();
			}
		}
		public double ChargeCurrentFactorB
		{
			get { return _chargeCurrentFactorB; }
			set
			{
				_chargeCurrentFactorB = value;
				InternReset();
			}
		}
		#endregion

		#region Scanned Value
		string _scannedSerial;

		/// <summary>
		/// Gets or sets the scanned Serial, if the serial is scanned with a barcode Scanner.
		/// The result is stored with the prefix. Returned with the prefix.
		/// </summary>
		/// <value> The scanned value. </value>
		public string ScannedSerial
		{
			get { return _scannedSerial; }
			set
			{
				_scannedSerial = value;
				InternReset();
			}
		}

		/// <summary>
		/// LicenseSerial is the new Barcode method to encode the serial into the barcode.
		/// This barcode will stored in the eeprom instead of teh scanned string.
		/// </summary>
		public string LicenseSerial
		{
			get { return _licensePrefix + SavedScannedSerial; }
		}

		/// <summary>
		/// Returns the saved scanned serial. This value doesn't contain the prefix.
		/// </summary>
		public string SavedScannedSerial
		{
			get
			{
				if (string.IsNullOrWhiteSpace(_scannedSerial))
				{
					return "";
				}

				// If the serial starts with neither prefix the license prefix is chosen and the
				// check below returns an empty string.
				var prefix = _scannedSerial.StartsWith(_serialPrefix)
					? _serialPrefix
					: _licensePrefix;

				if (!_scannedSerial.StartsWith(prefix))
				{
					return "";
				}

				// The first part is only built to be skipped; the result is the text after the
				// prefix.
				string[] parts =
					{
						_scannedSerial.Substring(0, prefix.Length),
						_scannedSerial.Substring(prefix.Length)
					};

				return (parts[parts.Length - 1]);
			}
			// Used by Load; when a serial prefix exists the stored value is cut to its first 10
			// characters and the prefix is put back in front.
			private set
			{
				if (string.IsNullOrEmpty(value))
				{
					_scannedSerial = "";
				}
				else
				{
					if (_serialPrefix != null)
						_scannedSerial = Utils.Format("{0}{1}", _serialPrefix, value.Length > 10 ? value.Substring(0, 10) : value);
					else
						_scannedSerial = value;
				}
			}
		}
		#endregion

		#region TesterRevision
		byte _calibratorRevision;

		public TesterVersion TesterVersion
		{
			get { return (TesterVersion)_calibratorRevision; }
			set
			{
				_calibratorRevision = (byte)value;
				InternReset();
			}
		}
		#endregion

		#region Checking Validity

		public bool IsValid
		{
			// Revision 3 is the one value treated as invalid; every other byte, including 0,
			// passes.
			get { return _calibratorRevision != 3; }
		}

		public bool Initialized { get; private set; }

		private bool ChargeCurrentNotFaulty
		{
			get
			{
				// Both channels must differ from 0 by more than 0.001; one faulty channel makes
				// the whole check false.
				return (Math.Abs(_chargeCurrentFactorA - FaultyCorrectionValue) > 0.001) &&
						(Math.Abs(_chargeCurrentFactorB - FaultyCorrectionValue) > 0.001);
			}
		}
		private bool ChargeCurrentNotDefault
		{
			get
			{
				return (Math.Abs(_chargeCurrentFactorA - DefaultCorrectionValue) > 0.001) &&
						(Math.Abs(_chargeCurrentFactorB - DefaultCorrectionValue) > 0.001);
			}
		}
		public bool ChargeCurrentCalibrated
		{
			// Calibrated only when both channels are away from 1 and away from 0.
			get { return ChargeCurrentNotDefault && ChargeCurrentNotFaulty; }
		}
		#endregion

		/// <summary>
		/// Field order here is the memory layout Load reads back: five doubles, the serial without
		/// prefix, a zero byte, then the revision byte.
		/// </summary>
		public byte[] GetBytes()
		{
			_byteStream.Reset();

			_byteStream.Add(_voltageFactorA);
			_byteStream.Add(_voltageFactorB);
			_byteStream.Add(_dischargeCurrentFactor);
			_byteStream.Add(_chargeCurrentFactorA);
			_byteStream.Add(_chargeCurrentFactorB);
			//First save the string (see CalibrationVersion.V1)
			_byteStream.Add(SavedScannedSerial);
			//For older versions savety
			_byteStream.Add((byte)0);
			// Load reads the zero byte and this byte together as one ushort and takes the revision
			// from its high byte, so the two must stay in this order.
			_byteStream.Add(_calibratorRevision);

			return _byteStream.GetBytes();
		}

		/// <summary>
		/// Returns true only if both voltage factors differ from 1 and the discharge factor differs
		/// from 0, whatever the stream parsing reported.
		/// </summary>
		public bool Load(byte[] eepromData)
		{
			if (eepromData == null)
			{
				throw new ArgumentNullException("eepromData");
			}

			Reset();
			// Set early so the first two reads can clear it; a version V1 header is assumed only
			// when both voltage factors parsed.
			Initialized = true;

			_byteStream.Load(eepromData);
			try
			{
				// if it is invalid set it to it's default value 
				if (!LoadDoubleFromStream(ref _voltageFactorA))
				{
					Initialized = false;
				}

				// if it is invalid set it to it's default value 
				if (!LoadDoubleFromStream(ref _voltageFactorB))
				{
					Initialized = false;
				}
				if (Initialized)
				{
					Version = CalibrationVersion.V1;
				}

				if (LoadDoubleFromStream(ref _dischargeCurrentFactor))
				{
					Version = CalibrationVersion.V2;
				}

				if (LoadDoubleFromStream(ref _chargeCurrentFactorA))
				{
					Version = CalibrationVersion.V2;
				}

				if (LoadDoubleFromStream(ref _chargeCurrentFactorB))
				{
					Version = CalibrationVersion.V2;
				}

				// V1 data stops after the voltage factors, so the serial string is read only when
				// a current factor was found.
				if (Version != CalibrationVersion.V1)
				{
					SavedScannedSerial = _byteStream.TakeString();
				}

				if (Version == CalibrationVersion.V2)
				{
					// The high byte of this ushort is the revision byte written after the zero
					// byte; 0x00 and 0xFF mean no revision was stored, leaving Version at V2.
					ushort temp = _byteStream.TakeUShort();
					byte helper = (byte)(temp >> 8);
					if (helper != 0xFF && helper != 0x00)
					{
						Version = CalibrationVersion.V3;
						// Setting TesterVersion calls InternReset, which sets Version back to V3
						// and resets the stream; this is the last read, so nothing is lost.
						TesterVersion = (TesterVersion)helper;
					}
				}
			}
			catch (Exception)
			{
				Initialized = false;
			}

			// Overrides every earlier assignment; an exact comparison is used, so a stored
			// 1.0000001 counts as loaded.
			Initialized =
				_voltageFactorA != DefaultCorrectionValue &&
				_voltageFactorB != DefaultCorrectionValue &&
				_dischargeCurrentFactor != FaultyCorrectionValue;

			return Initialized;
		}

		private bool LoadDoubleFromStream(ref double value)
		{
			// On a failed read the field falls back to 1, which is what makes the final
			// Initialized check fail for the voltage factors.
			if (_byteStream.TryTakeDouble(ref value))
			{
				return true;
			}
			else
			{
				value = DefaultCorrectionValue;
				return false;
			}
		}

		#region ValidateBytes

		/// <summary>
		/// Validates of the given data are the same as that one locally stored.
		/// The given data has to be longer.
		/// </summary>
		/// <param name="eepromData">The eeprom data.</param>
		/// <returns></returns>
		public bool ValidateBytes(byte[] eepromData)
		{
			byte[] configEeprom = GetBytes();

			// Verify that if the data read is the same as the saved one.
			if (eepromData.Length < configEeprom.Length)
			{
				return false;
			}

			for (int i = 0; i < configEeprom.Length; i++)
			{
				if (configEeprom[i] != eepromData[i])
				{
					return false;
				}
			}
			return true;
		}
		#endregion

		#region Equals & GetHashCode

		public override bool Equals(object obj)
		{
			var compareTo = obj as CalibrationData;
			// Equality is byte equality of the serialised layout, so two objects with the same
			// prefix-less serial but different prefixes compare equal.
			return compareTo != null && ValidateBytes(compareTo.GetBytes());
		}

		/// <summary>
		/// Returns a hash code for this instance.
		/// </summary>
		/// <returns>
		/// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table. 
		/// </returns>
		public override int GetHashCode()
		{
			// Truncating to int drops the fraction; with factors near 1 the double part adds about
			// 2 before the string hash.
			double xorDouble = (_voltageFactorA + _chargeCurrentFactorB) * _voltageFactorB;
			// Throws if ScannedSerial was set to null.
			xorDouble += _scannedSerial.GetHashCode();

			return (int)xorDouble;
		}

		#endregion Equals & GetHashCode
		
		#region Override Function
		public override string ToString()
		{
			if (Version == CalibrationVersion.V1)
			{
				return Utils.Format("{0} Calibration {1} data: Voltage Correction Factors: (A: {2}, B: {3})",
							"DEVICE",
							Version,
							_voltageFactorA,
							_voltageFactorB);
			}
			if (Version == CalibrationVersion.V2)
			{
				return Utils.Format("{0} Calibration {1} data: Voltage Correction Factors: (A: {2}, B: {3}), Current Correction Factors: (Discharge: {4}, A: {5}, B: {6}), Scanned Serial: {7}",
							"DEVICE",
							Version,
							_voltageFactorA,
							_voltageFactorB,
							_dischargeCurrentFactor,
							_chargeCurrentFactorA,
							_chargeCurrentFactorB,
						   _scannedSerial);
			}

			return Utils.Format("{0} Calibration {1} {2} data: Voltage Correction Factors: (A: {3}, B: {4}), Current Correction Factors: (Discharge: {5}, A: {6}, B: {7}), Scanned Serial: {8}",
						"DEVICE",
						Version,
						_calibratorRevision,
						_voltageFactorA,
						_voltageFactorB,
						_dischargeCurrentFactor,
						_chargeCurrentFactorA,
						_chargeCurrentFactorB,
						_scannedSerial);
		}
		#endregion
	}
}
