/*
 * Maps each validator's full type name to its type, filled once by the static constructor, and
 * builds validators from that map. Validate stores what _Validate returns in Values and folds it
 * into one pass or fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Plugins;
using BelnoRo.Logic.Measurement.CustomValidators;

namespace BelnoRo.Logic.Data
{
	public abstract class CustomValidator : ICustomValidator
	{
		public static readonly Dictionary<string, Type> CustomValidators = new Dictionary<string, Type>();

		static CustomValidator()
		{
			Register(new QuickTestValidator());
		}

		private static void Register(ICustomValidator validator)
		{
			// A second registration under the same name throws instead of replacing the first.
			if (CustomValidators.ContainsKey(validator.Name))
				throw new InvalidTypeException("Custom validator with the name " + validator.Name + " already exists");

			CustomValidators.Add(validator.Name, validator.GetType());
		}

		public static CustomValidator Get(string name)
		{
			// Unknown names give null; known ones get a fresh instance on each call.
			if (!CustomValidators.TryGetValue(name, out var type))
				return null;
			return (CustomValidator)Activator.CreateInstance(type);
		}

		public bool Validate(BatterySlot slot)
		{
			Values = _Validate(slot);

			// A null result fails, while an empty array passes because All over no values is true.
			if (Values == null)
				return false;

			// True only if every value is valid.
			return Values.All(v => v.Valid);
		}

		protected abstract ValidatableValue[] _Validate(BatterySlot slot);

		public string Name => GetType().FullName;

		public ValidatableValue[] Values { get; protected set; }
	}
}
