/*
 * List view rows for search results, each holding the typed parameter objects behind it. One
 * constructor builds a five-column row from battery, charger and measurement, and the other builds
 * a four-column battery-only row. Numbers are formatted with the invariant culture to two
 * decimals, except energy, which is a whole number.
 */
using System.Globalization;
using System.Windows.Forms;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    internal class ListViewSearchItem : ListViewItem
    {
        public ListViewSearchItem(IBatteryParameters battery, IChargerParameters charger, IMeasurementParameters measurement)
            : base(
                   new[]
                   {
                       battery.ModelName,
                       charger.ModelName,
                       measurement.Name,
                       battery.NominalVoltage.ToString("0.00", CultureInfo.InvariantCulture),
                       charger.RatedCurrent.ToString("0.00", CultureInfo.InvariantCulture)
                   })
        {
            SetBattery(battery);
            // The as casts leave Charger or Measurement null when the passed object is not the
            // concrete parameters class.
            Charger = charger as ChargerParameters;
            Measurement = measurement as MeasurementParameters;
        }

        public ListViewSearchItem(IBatteryParameters battery)
            : base(
                   new[]
                   {
                       battery.ModelName,
                       battery.NominalVoltage.ToString("0.00", CultureInfo.InvariantCulture),
                       battery.RatedCapicity.ToString("0.00", CultureInfo.InvariantCulture),
                       battery.RatedEnergy.ToString("0", CultureInfo.InvariantCulture)
                   })
        {
            SetBattery(battery);
        }

        /// <summary>
        /// Both constructors set the item's Name key to the battery model name here.
        /// </summary>
        private void SetBattery(IBatteryParameters battery)
        {
            Battery = battery as BatteryParameters;
            Name = battery.ModelName;
        }

        public BatteryParameters Battery { get; private set; }

        public ChargerParameters Charger { get; }

        public MeasurementParameters Measurement { get; }
    }
}
