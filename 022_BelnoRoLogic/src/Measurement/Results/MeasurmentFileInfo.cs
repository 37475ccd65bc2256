/*
 * Describes one saved measurement as a row for a result list, with display names and column widths
 * given by attributes. SetSlotInformation copies the test, battery and customer details from a
 * battery slot. It also validates the slot's results to obtain the capacity and the warning flag.
 * Sorting reads the static SortColum and SortOrder, which are shared, so changing them affects
 * every comparison. CompareTo fetches the named property by reflection, compares it according to
 * its type and breaks ties on CycleCount.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using BelnoRo.Core;
using BelnoRo.Core.Helpers;
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Attributes;
using BelnoRo.Text.Localization;

namespace BelnoRo.Logic.Measurement.Results
{
    public class MeasurmentFileInfo : IComparable<MeasurmentFileInfo>
    {
        [Browsable(false)]
        public string FilePath { get; set; }

        [ColumnSize(150)]
        [LocalizedDisplayName("nameMeasurementDBDate", "BelnoRo.Text.Strings", false)]
        public DateTime StartTime { get; set; }

        [ColumnSize(150)]
        [LocalizedDisplayName("nameMeasurementDBTest", "BelnoRo.Text.Strings", false)]
        public string Name { get; set; }

        [ColumnSize(100)]
        [LocalizedDisplayName("nameMeasurementDBManufacturer", "BelnoRo.Text.Strings", false)]
        public string Manufacturer { get; set; }

        [ColumnSize(100)]
        [LocalizedDisplayName("nameMeasurementDBBatterySerial", "BelnoRo.Text.Strings", false)]
        public string BatterySerial { get; set; }

        [ColumnSize(150)]
        [LocalizedDisplayName("nameMeasurementDBCustomerName", "BelnoRo.Text.Strings", false)]
        public string CustomerName { get; set; }

        [ColumnSize(150)]
        [LocalizedDisplayName("nameMeasurementDBDealerName", "BelnoRo.Text.Strings", false)]
        public string DealerName { get; set; }

        [ColumnSize(-2)]
        [LocalizedDisplayName("nameMeasurementDBCycleCount", "BelnoRo.Text.Strings", false)]
        public string CycleCount { get; set; }

        [ColumnSize(-2)]
        [LocalizedDisplayName("nameMeasurementDBCapacity", "BelnoRo.Text.Strings", false)]
        public string CapacityPercentage { get; set; }

        [ColumnSize(-2)]
        [LocalizedDisplayName("nameMeasurementDBMeasurementWarning", "BelnoRo.Text.Strings", false)]
        public bool MeasurementWarnings { get; set; }

        /// <summary>
        /// Shared by all instances: the name of the property CompareTo sorts by, which has to match
        /// a public property of this class.
        /// </summary>
        public static string SortColum = "StartTime";
        /// <summary>
        /// Shared sort direction, passed to CompareHelper and also used to place nulls; false puts
        /// null values after non-null ones.
        /// </summary>
        public static bool SortOrder = false;

        public MeasurmentFileInfo()
        {
        }

        public MeasurmentFileInfo(IBatterySlot slotInfo, string outputFile)
        {
            FilePath = outputFile;
            SetSlotInformation(slotInfo);

        }

        public void SetSlotInformation(IBatterySlot slotInfo)
        {
            Name = slotInfo.Parameters.Name;
            StartTime = slotInfo.Results.StartTime;
            BatterySerial = slotInfo.Parameters.BatterySerial;
            CustomerName = slotInfo.Parameters.CustomerName;
            DealerName = slotInfo.Parameters.DealerName;
            // Text built from the current cycle and the configured repeat count; CompareTo uses it
            // as the final tie-breaker.
            CycleCount = Utils.PrintPhaseOfTotal(slotInfo.CycleCount, slotInfo.Parameters.MeasurementParams.TimesRepeatAnalysis);
            Manufacturer = slotInfo.Parameters.BatteryParams.Brand;
            // Results are checked against the slot's parameters to derive the warning flag and the
            // capacity below.
            IOverallAnalysisResult result = slotInfo.Results.ValidateWithParameters(slotInfo.Parameters);
            MeasurementWarnings = result.MeasurementWarnings;
            // The capacity arrives as a fraction and is shown as a percentage with two decimals,
            // so 0.8734 becomes "87.34 %".
            CapacityPercentage = string.Format("{0:0.00} %", result.CapacityPercentage * 100);
        }

        public int CompareTo(MeasurmentFileInfo other)
        {
            Type t = GetType();
            PropertyInfo sortInfo = t.GetProperty(SortColum);
            // A missing other item is ordered after this one when SortOrder is false and before it
            // when SortOrder is true.
            if (other == null)
            {
                if (SortOrder == false)
                {
                    return -1;
                }
                return 1;
            }
            object x = sortInfo.GetValue(this, null);
            object y = sortInfo.GetValue(other, null);

            // When both values are null, the order falls back to StartTime with the later start
            // first, whatever SortOrder is, and then to CycleCount.
            if (x == null && y == null)
            {
                if (other.StartTime.CompareTo(StartTime) != 0)
                    return other.StartTime.CompareTo(StartTime);
                else
                    return CompareHelper<string>.Compare(CycleCount, other.CycleCount, SortOrder);
            }
            // A null value sorts after a non-null one when SortOrder is false. For example,
            // sorting by Name with this.Name null and other.Name "A" returns 1, which places this
            // item after the other.
            if (x == null)
            {
                if (SortOrder == false)
                    return 1;
                else
                    return -1;
            }
            if (y == null)
            {
                if (SortOrder == false)
                    return -1;
                else
                    return 1;
            }
            Type objType = x.GetType();
            // A string value reports string as its type, so this branch handles every string
            // column, such as Name or CapacityPercentage.
            if (objType.IsAssignableFrom(typeof(string)))
            {
                if (CompareHelper<string>.Compare(x, y, SortOrder) != 0)
                    return CompareHelper<string>.Compare(x, y, SortOrder);
                else
                    return CompareHelper<string>.Compare(CycleCount, other.CycleCount, SortOrder);
            }
            // MeasurementWarnings lands here, since a boxed bool reports bool as its type.
            if (objType.IsAssignableFrom(typeof(bool)))
            {
                if (CompareHelper<bool>.Compare(x, y, SortOrder) != 0)
                    return CompareHelper<bool>.Compare(x, y, SortOrder);
                else
                    return CompareHelper<string>.Compare(CycleCount, other.CycleCount, SortOrder);
            }
            // StartTime is the only DateTime property, so sorting by date compares it with
            // SortOrder applied.
            if (objType.IsAssignableFrom(typeof(DateTime)))
            {
                if (CompareHelper<DateTime>.Compare(x, y, SortOrder) != 0)
                    return CompareHelper<DateTime>.Compare(x, y, SortOrder);
                else
                    return CompareHelper<string>.Compare(CycleCount, other.CycleCount, SortOrder);
            }
            // Values of any other type use the same order as the all-null case: the later start
            // first, then CycleCount.
            if (other.StartTime.CompareTo(StartTime) != 0)
                return other.StartTime.CompareTo(StartTime);
            else
                return CompareHelper<string>.Compare(CycleCount, other.CycleCount, SortOrder);
        }
    }
}
