/*
 * Holds one tracking readout from a BMS. Measured values stay NaN until a plugin sets them,
 * alongside optional cell minimum and maximum figures, status flags and the raw dynamic data list
 * it wraps. ToString lists each dynamic entry, or an error text when no list was supplied. Release
 * passes release on to every entry.
 */
using BelnoRo.Core.Data.Dynamics;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace BelnoRo.Core.Plugins
{
    public class BMSTrackingData
    {
        private readonly List<IDynamicData> _data;

        /// <summary>
        /// NaN marks a value that was not read. A real reading of 0 therefore stays
        /// distinguishable.
        /// </summary>
        public double Voltage { get; set; } = double.NaN;
        public double Current { get; set; } = double.NaN;
        public double RemainingCapacity { get; set; } = double.NaN;
        public bool Capacity { get; set; } = true;
        public double Temperature { get; set; } = double.NaN;

        public BMSTrackingData(List<IDynamicData> data)
        {
            _data = data;
        }

        /// <summary>
        /// A read-only wrapper over the same list, not a copy. It is null when the object was built
        /// with a null list.
        /// </summary>
        public ReadOnlyCollection<IDynamicData> Data => _data?.AsReadOnly();

        public MinMaxValue CellVoltages { get; set; }

        public MinMaxValue CellCapacity { get; set; }

        /// <summary>
        /// Nullable flags: null means the BMS gave no answer for that condition.
        /// </summary>
        public bool? ChargeOverTemperature { get; set; }

        public bool? FullyCharged { get; set; }
        public bool? ChargeFailed { get; set; }
        public string BmsState { get; set; }

        /// <summary>
        /// Writes one line per entry as "name type : value". A null list gives an error text
        /// instead of an empty string.
        /// </summary>
        private string GetStringRepresentation()
        {
            StringBuilder sb = new StringBuilder();
            if (Data != null)
            {
                foreach (IDynamicData did in _data)
                {
                    sb.Append($"{did.Description.YName} {did.Description.YType} : {did.YValue}\r\n");
                }
            }
            else
            {
                return "!! ERROR !! No tracking data received";
            }
            return sb.ToString();
        }

        public void Release()
        {
            // The null-conditional call makes Release do nothing when no list was supplied.
            _data?.ForEach(dd => { dd.Release(); });
        }

        public override string ToString()
        {
            return GetStringRepresentation();
        }
    }
}
