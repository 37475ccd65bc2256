/*
 * Builds ListView rows for measurement profiles and charger profiles, each row keeping the profile
 * object it shows. The constructor sizes the row's columns, stores the profile, then calls Update
 * to fill the cells; Update can be called again after the profile changes.
 */
using BelnoRo.Core.Logic;
using BelnoRo.Logic.Data;
using System.Globalization;
using System.Windows.Forms;

namespace BelnoRo.UI.Profiles {
    class ListViewApplicationItem : ListViewItem {
        /// <summary>
        /// The five-element array creates the five subitems Update indexes; Update must run after
        /// the property is assigned because it reads it.
        /// </summary>
        public ListViewApplicationItem(MeasurementParameters mp) : base(new string[5]) {
            MeasurementParameters = mp;
            Update();
        }

        public void Update() {
            SubItems[0].Text = MeasurementParameters.Name;
            SubItems[1].Text = MeasurementParameters.TimesRepeatAnalysis.ToString();
            // Each flag column shows Yes whenever that AnalysisMode bit is set, whatever other
            // bits are set.
            SubItems[2].Text = MeasurementParameters.AnalysisMode.HasFlag(AnalysisMode.EndVoltageTestingEnabled) ? "Yes" : "No";
            SubItems[3].Text = MeasurementParameters.AnalysisMode.HasFlag(AnalysisMode.ConformanceTestingEnabled) ? "Yes" : "No";
            SubItems[4].Text = MeasurementParameters.AnalysisMode.HasFlag(AnalysisMode.DieselGeneratorTestingEnabled) ? "Yes" : "No";
        }

        public MeasurementParameters MeasurementParameters { get; }
    }

    class ListViewChargerItem : ListViewItem {
        public ListViewChargerItem(ChargerParameters cp) : base(new string[4]) {
            ChargerParameters = cp;
            Update();
        }

        public void Update() {
            SubItems[0].Text = ChargerParameters.ModelName;
            // Invariant culture keeps number formatting the same under any user locale.
            SubItems[1].Text = ChargerParameters.RatedCurrent.ToString(CultureInfo.InvariantCulture);
            SubItems[2].Text = ChargerParameters.NominalVoltage.ToString(CultureInfo.InvariantCulture);
            SubItems[3].Text = BelnoRo.UI.Helpers.UIHelpers.LongTimeSpanToString(ChargerParameters.MaxiumChargeDuration);
        }

        public ChargerParameters ChargerParameters { get; }
    }
}
