/*
 * Maps each DynamicDataTypes value to a scaling multiplier, to localized name, unit and
 * name-with-unit strings from the BC.Strings resources, and to the CLR type that holds its values.
 * Each method is a switch over the same ten members: Time, TimeStamp, TimeSpan, Voltage, Current,
 * Resistance, Temperature, Capacity, Energy and Percentage. Any other value throws
 * NotSupportedException, so adding a member means extending all five switches.
 */
using System;
using BC = BelnoRo.Text;

namespace BelnoRo.Core.Data.Dynamics
{
    /// <summary>
    ///   Used to translate a DynamicDataType into several properties
    /// </summary>
    public sealed class DynamicDataTranslator
    {
        /// <summary>
        ///   Translate a DynamicDataTypes into its multiplier to represent micro order and smaller, used for MicroChart
        /// </summary>
        /// <param name="type">
        ///   Value to be translated
        /// </param>
        /// <returns>Value of the multiplier</returns>
        public static int Multiplier(DynamicDataTypes type)
        {
            // The three time types get 1 and the seven measured quantities get 1000, so
            // Multiplier(Voltage) is 1000.
            switch (type)
            {
                case DynamicDataTypes.Time:
                case DynamicDataTypes.TimeStamp:
                case DynamicDataTypes.TimeSpan:
                    return 1;

                case DynamicDataTypes.Voltage:
                case DynamicDataTypes.Current:
                case DynamicDataTypes.Resistance:
                case DynamicDataTypes.Temperature:
                case DynamicDataTypes.Capacity:
                case DynamicDataTypes.Energy:
                case DynamicDataTypes.Percentage:
                    return 1000;

                default:
                    // Reached for any value outside the ten mapped members, such as a number cast
                    // to the enum without validation.
                    throw new NotSupportedException(Utils.Format("Can't map the DynamicDataType.{0} to a valid multiplication", type));
            }
        }

        /// <summary>
        ///   Translate a DynamicDataTypes into its string name
        /// </summary>
        /// <param name="type">
        ///   Value to be translated
        /// </param>
        /// <returns>Value of the name</returns>
        public static string TypeName(DynamicDataTypes type)
        {
            // Each type has its own resource string; no two types share a name.
            switch (type)
            {
                case DynamicDataTypes.Time:
                    return BC.Strings.GeneralTime;
                case DynamicDataTypes.TimeStamp:
                    return BC.Strings.GeneralTimeStamp;
                case DynamicDataTypes.Voltage:
                    return BC.Strings.GeneralVoltage;
                case DynamicDataTypes.Current:
                    return BC.Strings.GeneralCurrent;
                case DynamicDataTypes.Resistance:
                    return BC.Strings.GeneralResistance;
                case DynamicDataTypes.Temperature:
                    return BC.Strings.GeneralTemperature;
                case DynamicDataTypes.Capacity:
                    return BC.Strings.GeneralCapacity;
                case DynamicDataTypes.Energy:
                    return BC.Strings.GeneralEnergy;
                case DynamicDataTypes.TimeSpan:
                    return BC.Strings.GeneralTimeSpan;
                case DynamicDataTypes.Percentage:
                    return BC.Strings.GeneralPercentage;

                default:
                    throw new NotSupportedException(Utils.Format("Can't map the DynamicDataType.{0} to a valid name", type));
            }
        }

        /// <summary>
        ///   Translate a DynamicDataTypes into its string unit
        /// </summary>
        /// <param name="type">
        ///   Value to be translated
        /// </param>
        /// <returns>Value of the unit</returns>
        public static string TypeUnit(DynamicDataTypes type)
        {
            // Time and TimeStamp share GeneralTimeUnit, while TimeSpan has its own unit string.
            switch (type)
            {
                case DynamicDataTypes.Time:
                    return BC.Strings.GeneralTimeUnit;
                case DynamicDataTypes.TimeStamp:
                    return BC.Strings.GeneralTimeUnit;
                case DynamicDataTypes.Voltage:
                    return BC.Strings.GeneralVoltageUnit;
                case DynamicDataTypes.Current:
                    return BC.Strings.GeneralCurrentUnit;
                case DynamicDataTypes.Resistance:
                    return BC.Strings.GeneralResistanceUnit;
                case DynamicDataTypes.Temperature:
                    return BC.Strings.GeneralTemperatureUnit;
                case DynamicDataTypes.Capacity:
                    return BC.Strings.GeneralCapacityUnit;
                case DynamicDataTypes.Energy:
                    return BC.Strings.GeneralEnergyUnit;
                case DynamicDataTypes.TimeSpan:
                    return BC.Strings.GeneralTimeSpanUnit;
                case DynamicDataTypes.Percentage:
                    return BC.Strings.GeneralPercentageUnit;

                default:
                    throw new NotSupportedException(Utils.Format("Can't map the DynamicDataType.{0} to a valid unit", type));
            }
        }

        /// <summary>
        ///   Translate a DynamicDataTypes into its string name with unit attached
        /// </summary>
        /// <param name="type">
        ///   Value to be translated
        /// </param>
        /// <returns>Value of the name with unit</returns>
        public static string TypeNameWithUnit(DynamicDataTypes type)
        {
            // Unlike TypeUnit, Time and TimeStamp have separate with-unit strings here, so this
            // text need not equal the name plus the unit.
            switch (type)
            {
                    case DynamicDataTypes.Time:
                    return BC.Strings.GeneralTimeWithUnit;
                case DynamicDataTypes.TimeStamp:
                    return BC.Strings.GeneralTimeStampWithUnit;
                case DynamicDataTypes.Voltage:
                    return BC.Strings.GeneralVoltageWithUnit;
                case DynamicDataTypes.Current:
                    return BC.Strings.GeneralCurrentWithUnit;
                case DynamicDataTypes.Resistance:
                    return BC.Strings.GeneralResistanceWithUnit;
                case DynamicDataTypes.Temperature:
                    return BC.Strings.GeneralTemperatureWithUnit;
                case DynamicDataTypes.Capacity:
                    return BC.Strings.GeneralCapacityWithUnit;
                case DynamicDataTypes.Energy:
                    return BC.Strings.GeneralEnergyWithUnit;
                case DynamicDataTypes.TimeSpan:
                    return BC.Strings.GeneralTimeSpanWithUnit;
                case DynamicDataTypes.Percentage:
                    return BC.Strings.GeneralPercentageWithUnit;

                default:
                    throw new NotSupportedException(Utils.Format("Can't map the DynamicDataType.{0} to a valid name with unit", type));
            }
        }

        /// <summary>
        ///   Translate a DynamicDataTypes into its internal type
        /// </summary>
        /// <param name="type">
        ///   Value to be translated
        /// </param>
        /// <returns>Internal type</returns>
        public static Type Type(DynamicDataTypes type)
        {
            // The time types are held as ulong and the measured quantities as double.
            // DynamicDataDescription reads this through its private Type and YAxisType properties.
            switch (type)
            {
                case DynamicDataTypes.Time:
                case DynamicDataTypes.TimeStamp:
                case DynamicDataTypes.TimeSpan:
                    return typeof (ulong);

                case DynamicDataTypes.Voltage:
                case DynamicDataTypes.Current:
                case DynamicDataTypes.Resistance:
                case DynamicDataTypes.Temperature:
                case DynamicDataTypes.Capacity:
                case DynamicDataTypes.Energy:
                case DynamicDataTypes.Percentage:
                    return typeof (double);

                default:
                    throw new NotSupportedException(Utils.Format("Can't map the DynamicDataType.{0} to a valid internal DataType", type));
            }
        }
    }
}
