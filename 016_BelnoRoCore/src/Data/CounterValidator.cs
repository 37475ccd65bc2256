using System;

namespace BelnoRo.Core.Data
{
	/// <summary>
	/// Selects what TryValidate reports: a wrong sequence value every time, only the first wrong
	/// value in a run, any change, or no change.
	/// </summary>
	public enum CounterValidatorType
	{
		TriggerAlways = 0,
		TriggerOnce,
		TriggerChanged,
		TriggerSame,
	}

	/// <summary>
	/// Tracks a hardware counter that wraps at a given bit width and reports when a new value
	/// breaks the expected sequence.
	/// </summary>
	public class CounterSyncValidator
	{
		public string Name { get; set; }
		public uint MaxValue { get; }
		public CounterValidatorType Type { get; }

		public uint LocalCount { get; private set; }
		public uint ExpectedCount { get; private set; }

		public bool Invalid { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="CounterSyncValidator"/> class.
		/// </summary>
		/// <param name="initialValue">The initial value.</param>
		/// <param name="bits">The bits.</param>
		/// <param name="type">Type of the trigger.</param>
		/// <param name="name">The name.</param>
		public CounterSyncValidator(uint initialValue, int bits = 32,
			CounterValidatorType type = CounterValidatorType.TriggerAlways,
			string name = null)
		{
			LocalCount = initialValue;
			// A 32-bit shift of 1 would wrap to 1, hence the special case; with 8 bits the mask is
			// 255 and 255 is followed by 0.
			MaxValue = bits >= 32 ? uint.MaxValue : ((uint)1 << bits) - 1;
			Name = name;
			Type = type;
			ExpectedCount = NextValue(initialValue);
		}

		/// <summary>
		/// Validates the specified new value. Throws an exception if not valid.
		/// </summary>
		/// <param name="newValue">The new value.</param>
		/// <exception cref="System.ArgumentException">- if new value isn't valid</exception>
		public void Validate(uint newValue)
		{
			uint expectedValue = ExpectedCount;
			// TryValidate returns true when a problem was found, and it updates the expected
			// value, so the message uses the one saved before the call.
			if (TryValidate(newValue))
			{
				throw new ArgumentException(String.Format("Expected {0} instead of {1}", expectedValue, newValue), "newValue");
			}
		}

		/// <summary>
		/// Always records the new value and recomputes the expected one, even when it returns true;
		/// ExpectedCount starts at the value that follows the initial one.
		/// </summary>
		public bool TryValidate(uint newValue)
		{
			// Invalid is from the previous call, letting TriggerOnce report only the first wrong
			// value of a run.
			bool weHadAnIssue = Invalid;
			bool localCountChanged = (newValue != LocalCount);

			bool newValueIsUnexpected = (newValue != ExpectedCount);

			LocalCount = newValue;
			ExpectedCount = NextValue(newValue);
			Invalid = newValueIsUnexpected;

			switch (Type)
			{
				case CounterValidatorType.TriggerAlways:
					return newValueIsUnexpected;
				case CounterValidatorType.TriggerOnce:
					return newValueIsUnexpected && !weHadAnIssue;
				case CounterValidatorType.TriggerChanged:
					return localCountChanged;
				case CounterValidatorType.TriggerSame:
					return !localCountChanged;
				default:
					throw new NotSupportedException(String.Format("Can't validate validation type {0}", Type));
			}
		}


		private uint NextValue(uint currentValue)
		{
			switch (Type)
			{
				case CounterValidatorType.TriggerAlways:
				case CounterValidatorType.TriggerOnce:
				case CounterValidatorType.TriggerSame:
					// Masking makes the counter wrap, for example with 4 bits 15 is followed by 0.
					return (currentValue + 1) & MaxValue;

				case CounterValidatorType.TriggerChanged:
					// For TriggerChanged the next value is expected to equal the current one.
					return currentValue;
				default:
					throw new NotSupportedException(String.Format("Can't validate validation type {0}", Type));
			}
		}
	}
}
