/*
 * Edits a ChargerParameters object bound to the dialog's controls through dataSourceCharger, and
 * checks the entered values against hardware and battery limits. The constructor sets hard and
 * soft limits from one set of device ratings and from the battery's expected charge voltage range.
 * After the Shown event, edits to current or the duration checkbox recompute the maximum charge
 * duration, and edits to output voltage or its tolerance recompute the end-of-charge voltage. OK
 * closes the dialog only when the barcode is valid and the end-of-charge voltage is not zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Core.Data;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Logic;
using BelnoRo.Properties;
using BelnoRo.Text;
using BelnoRo.UI.Helpers;

namespace BelnoRo.UI.Profiles
{
    using BelnoRo.Logic.Data;

    internal partial class EditCharger : Form
    {
        /// <summary>
        /// Wraps the red-backed designer tooltip and is handed to each SetSoftLimitFormats call.
        /// </summary>
        private readonly ToolTipWrapper _tooltip;

        private readonly ChargerParameters _charger;
        private readonly float _batteryCapacity;
        /// <summary>
        /// Stays false until Shown, so the ValueChanged events raised while the designer defaults
        /// and bound values are assigned do not trigger UpdateMaxChargeDuration or
        /// UpdateEndOfChargeVoltage.
        /// </summary>
        private bool _mayUpdate;
        /// <summary>
        /// True when a battery slot was passed in, meaning the dialog is opened while starting a
        /// test.
        /// </summary>
        private readonly bool _bStarting;

        public EditCharger( ChargerParameters charger, BatteryParameters battery, IBatterySlot bSlot )
        {
            _charger = charger;
            _batteryCapacity = battery.RatedCapicity;

            _bStarting = bSlot != null;

            this.BeginIgnoreDPI();
            InitializeComponent();

            _tooltip = new ToolTipWrapper(toolTip);

            // Replaces the designer's type-only data source with the caller's instance, so bound
            // controls read from and write into that same object.
            dataSourceCharger.DataSource = _charger;

            SetPicture( _charger.Picture );

            // Without a slot, limits come from the highest ratings of any device and OK is enabled
            // only if the battery may be updated; with a slot, that slot's ratings are used, and
            // null ratings throw.
            if (!_bStarting) {
                ApplyHardwareLimits(PluginManager.HighestDeviceRatings);
                btOk.Enabled = battery.MayUpdate();
            }
            else
                ApplyHardwareLimits(bSlot?.DeviceRatings);

            ApplyBatteryLimits(battery);
        }

        private void ApplyHardwareLimits( DeviceRatings ratings )
        {
            if (ratings == null)
                throw new ArgumentNullException( nameof(ratings) );

            // End-of-charge and output voltage share the same hard maximum.
            numEndOfChargeVoltage.Maximum =
            numOutputVoltage.Maximum = (decimal) ratings.MaximumVoltage;

            numNominalChargerVoltage.Maximum =
                (decimal)BatteryParameters.CalculateMaximumNominalVoltage(ratings.MaximumVoltage).AverageVoltage;

            numNominalCurrent.SetSoftLimitFormats( _tooltip, null, Strings.ChargeCurrentToHigh);

            // if maximum charge current is undefined (eg. for database entries), default to maximum possible
            var itemNominalCurrentSoftMaximum = ratings.MaximumChargeCurrent;
            // For example, a MaximumChargeCurrent of 0 makes the soft maximum equal the hard
            // Maximum, which the designer sets to 30.
            if (itemNominalCurrentSoftMaximum <= 0)
                itemNominalCurrentSoftMaximum = (double)numNominalCurrent.Maximum;
            
            numNominalCurrent.SoftMaximum = (decimal)itemNominalCurrentSoftMaximum;
        }

        private void ApplyBatteryLimits( BatteryParameters battery )
        {
            VoltageRange vr = battery.ExpectedChargeVoltageRange;

            numNominalChargerVoltage.SetSoftLimitFormats(_tooltip, Strings.ChargeVoltageOutOfRange, Strings.ChargeVoltageOutOfRange);
            numOutputVoltage.SetSoftLimitFormats(_tooltip, Strings.ChargeVoltageOutOfRange, Strings.ChargeVoltageOutOfRange);

            // The soft range runs from the first cell's MinV up to the range's overall maximum and
            // applies to both voltage fields.
            numOutputVoltage.SoftMinimum =
            numNominalChargerVoltage.SoftMinimum = (decimal)vr.Cells.First().MinV;
            numOutputVoltage.SoftMaximum =
            numNominalChargerVoltage.SoftMaximum = (decimal)vr.MinMax.Max;
        }

        private void btOk_Click( object sender, EventArgs e )
        {
            // The && short-circuits, so the end-voltage check and its message box run only after
            // the barcode passes.
            if ( UIHelpers.ValidBarcode(this, tbChargerBarcodeMatch, lbChargerBarcodeMatch.Text) && ValidateEndOfChargeVoltage() )
                Close( true );
        }

        private bool ValidateEndOfChargeVoltage()
        {
            // A zero end-of-charge voltage shows an error and makes the method return false.
            if (numEndOfChargeVoltage.Value == decimal.Zero)
                MessageBox.Show(this, Strings.InvalidChargeEndVoltage, Strings.InvalidConfiguration, MessageBoxButtons.OK, MessageBoxIcon.Error);
            
            return numEndOfChargeVoltage.Value != decimal.Zero;
        }

        private void btCancel_Click( object sender, EventArgs e )
        {
            // Cancel also needs a non-zero end-of-charge voltage, so this button cannot close the
            // dialog while that value is zero.
            if ( ValidateEndOfChargeVoltage() )
                Close( false );
        }

        private void Close( bool ok )
        {
            // DialogResult is set before Close so that the caller of ShowDialog receives it.
            DialogResult = ok ? DialogResult.OK : DialogResult.Cancel;
            Close();
        }

        private void EditCharger_Shown( object sender, EventArgs e )
        {
            _mayUpdate = true;

            // Both updates run once here, because every call made before this point returned
            // early.
            UpdateMaxChargeDuration();
            UpdateEndOfChargeVoltage();
        }

        private void cbMaxiumChargeTime_CheckedChanged( object sender, EventArgs e )
        {
            mtbMaxiumChargeDuration.Enabled = cbMaxiumChargeTime.Checked;

            UpdateMaxChargeDuration();
        }

        private void numNominalCurrent_Validated( object sender, EventArgs e )
        {
            UpdateMaxChargeDuration();
        }

        private void numNominalCurrent_ValueChanged( object sender, EventArgs e )
        {
            // Forwarding to the Validated handler lets the duration update both on each spin and
            // when focus leaves the control.
            numNominalCurrent_Validated(sender, e);
        }

        private void UpdateMaxChargeDuration()
        {
            if (!_mayUpdate)
                return;

            // The stored duration is shown unchanged when the checkbox is checked or a test is
            // starting.
            var value = _charger.MaxiumChargeDuration;

            // when not starting a test and not manually setting the duration, update to dynamically match the selected current
            if (!cbMaxiumChargeTime.Checked && !_bStarting)
                _charger.MaxiumChargeDuration = value = _charger.CalculateAverageChargeTime( _batteryCapacity, (float) numNominalCurrent.Value);

            mtbMaxiumChargeDuration.Text = UIHelpers.LongTimeSpanToString(value);
        }

        private void mtbMaxiumChargeDuration_Validated( object sender, EventArgs e )
        {
            // The text is read as days:hours:minutes with seconds set to zero; for example
            // "2:05:30" gives 2 days, 5 hours and 30 minutes.
            var values = mtbMaxiumChargeDuration.Text.Split( ':' );
            var days = int.Parse( values[0] );
            var hours = int.Parse( values[1]);
            var minutes = int.Parse( values[2]);

            _charger.MaxiumChargeDuration = new TimeSpan( days, hours, minutes, 0 );
        }

        private void btAddImage_Click( object sender, EventArgs e )
        {
            OpenFileDialog ofd = new OpenFileDialog
            {
                CheckFileExists = true,
                Multiselect = false,
                Filter = @"Image Files (*.bmp; *.jpg; *.jpeg; *.png; *.gif)|*.bmp;*.jpg;*.jpeg;*.gif;*.png"
            };

            try
            {
                // The charger stores the resized image that SetPicture returns, not the file as
                // loaded; a failed load is shown in a message box.
                if (ofd.ShowDialog(this) == DialogResult.OK)
                    _charger.Picture = SetPicture( Image.FromFile( ofd.FileName ) );
            }
            catch (Exception ex)
            {
                MessageBox.Show( this, ex.Message, Strings.GeneralError, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private Image SetPicture( Image img )
        {
            // A null image leaves the picture box untouched, so a charger without a picture keeps
            // the designer's image.
            if (img == null) return null;

            // The same resized image is both displayed and returned to the caller.
            Image resized = UIHelpers.ResizeImage( img, pictureBox1.Width, pictureBox1.Height );
            pictureBox1.Image = resized;

            return resized;
        }

        private void btRemoveImage_Click( object sender, EventArgs e )
        {
            if (MessageBox.Show( this, Strings.RemoveImageTxt, Strings.RemoveImageTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1 ) != DialogResult.Yes )
                return;

            // The default image is displayed only, while the charger's picture is cleared so the
            // default is not stored.
            SetPicture( Resources.DefaultChargerImage );
            _charger.Picture = null;
        }

        private void numOutputVoltageTolerance_ValueChanged(object sender, EventArgs e)
        {
            numOutputVoltageTolerance_Validated(sender, e);
        }

        private void numOutputVoltageTolerance_Validated(object sender, EventArgs e)
        {
            UpdateEndOfChargeVoltage();
        }

        private void numOutputVoltage_ValueChanged(object sender, EventArgs e)
        {
            numOutputVoltage_Validated(sender, e);
        }

        private void numOutputVoltage_Validated(object sender, EventArgs e)
        {
            UpdateEndOfChargeVoltage();
        }

        private void UpdateEndOfChargeVoltage()
        {
            // For example, an output voltage of 29.7 with a 3 % tolerance gives 29.7 − 0.891 =
            // 28.809.
            if (_mayUpdate)
                numEndOfChargeVoltage.Value = numOutputVoltage.Value - (numOutputVoltage.Value * (numOutputVoltageTolerance.Value / 100));
        }
    }
}
