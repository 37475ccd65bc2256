/*
 * A list-view row that holds battery, charger and measurement parameters and shows the battery
 * model, measurement name, charger model and rated capacity in its four cells.
 */
using System.Windows.Forms;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
    internal class ListViewBasicItem : ListViewItem
    {
        public MeasurementParameters MeasurementParameters { get; }
        public BatteryParameters BatteryParameters { get; }
        public ChargerParameters ChargerParameters { get; }

        /// <summary>
        /// The four-string base call creates the cells that Update writes to. The cells are plain
        /// text, so Update must run again after the parameter objects change.
        /// </summary>
        public ListViewBasicItem(BatteryParameters bp, ChargerParameters cp, MeasurementParameters mp) : base(new string[4])
        {
            MeasurementParameters = mp;
            BatteryParameters = bp;
            ChargerParameters = cp;
            Update();
        }

        public void Update()
        {
            this.SubItems[0].Text = BatteryParameters.ModelName;
            this.SubItems[1].Text = MeasurementParameters.Name;
            this.SubItems[2].Text = ChargerParameters.ModelName;
            this.SubItems[3].Text = BatteryParameters.RatedCapicity.ToString("0.00");
        }
    }
}
