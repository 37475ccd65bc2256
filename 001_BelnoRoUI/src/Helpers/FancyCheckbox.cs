/*
 * Pairs a checkbox with a description label below it and presents both as one control; Title,
 * Description and Checked read and write the child controls directly, so no value is stored twice.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using BelnoRo.Core.GUI;

namespace BelnoRo.UI.Helpers
{
    public partial class FancyCheckbox : UserControl
    {
        /// <summary>
        /// Subscriptions go straight to the inner checkbox, so handlers receive that checkbox, not
        /// this control, as sender.
        /// </summary>
        public event EventHandler CheckedChanged
        {
            add { cbCheckBox.CheckedChanged += value; }
            remove { cbCheckBox.CheckedChanged -= value; }
        }

        public FancyCheckbox()
        {
            InitializeComponent();
        }

        public string Title
        {
            get { return cbCheckBox.Text; }
            set { cbCheckBox.Text = value; }
        }

        [Editor(typeof(System.ComponentModel.Design.MultilineStringEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string Description
        {
            get { return lbDescription.Text; }
            set { lbDescription.Text = value; }
        }

        public bool Checked
        {
            get { return cbCheckBox.Checked; }
            set { cbCheckBox.Checked = value; }
        }

        /// <summary>
        /// Toggling here raises CheckedChanged just like a direct click on the box.
        /// </summary>
        private void lbDescription_Click(object sender, EventArgs e)
        {
            cbCheckBox.Checked = !cbCheckBox.Checked;
        }
    }
}
