/*
 * Shows the command and response traffic of an inverter on an IDevice as a list view log, with the
 * newest entry on top and at most ScrollBack rows kept. The panel subscribes to the device's send
 * and receive events only while it has both a device and a parent. It resubscribes whenever either
 * changes. Each handler passes its work to RunOnGuiAsync, and responses that implement
 * IDischargerStatus are also passed on through DischargeStatusReceived.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelnoRo.Core.Devices;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Core.GUI
{
    public class InverterCommunicationPanel : UserControl
    {
        private IDevice _device;
        private IContainer components;
        private ListView lvInverterCommunication;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;

        /// <summary>
        /// Raised in the RunOnGuiAsync callback even when HoldOff is set or the panel is hidden,
        /// because Add's early return does not skip it.
        /// </summary>
        internal event Action<IDischargerStatus> DischargeStatusReceived;

        public InverterCommunicationPanel()
        {
            InitializeComponent();

            ListViewStyle.SetDoubleBuffered(lvInverterCommunication.Handle);
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // Unhooking first keeps repeated re-parenting from subscribing the same handlers
            // twice.
            UnhookListeners();

            if (Parent != null)
            {
                HookListeners();
            }
        }

        private void HookListeners()
        {
            // A Device set on a panel without a parent is stored but not subscribed until
            // OnParentChanged runs with a parent.
            if (_device == null || Parent == null) return;

            _device.InverterCommandSend += InverterCommandSend;
            _device.InverterResponseReceived += InverterResponseReceived;
        }

        private void UnhookListeners()
        {
            if (_device == null) return;

            _device.InverterCommandSend -= InverterCommandSend;
            _device.InverterResponseReceived -= InverterResponseReceived;
        }

        private void InverterCommandSend(string command)
        {
            this.RunOnGuiAsync(() => Add(new InverterCommunicationListViewItem(false, command)));
        }

        private void InverterResponseReceived(InverterResponse response)
        {
            this.RunOnGuiAsync(() =>
            {
                Add(new InverterCommunicationListViewItem(true, response.ToString()));

                if (response is IDischargerStatus status)
                {
                    DischargeStatusReceived?.Invoke(status);
                }
            });
        }

        private void Add(ListViewItem item)
        {
            // While held off or hidden, entries are dropped rather than queued, so they never
            // appear later.
            if (HoldOff || !Visible) return;

            lvInverterCommunication.BeginUpdate();
            lvInverterCommunication.Items.Insert(0, item);

            // Removing at index ScrollBack drops the oldest rows: with ScrollBack 3 and four
            // items, index 3 goes. With ScrollBack 0, the item just inserted is removed again.
            while (lvInverterCommunication.Items.Count > ScrollBack)
            {
                lvInverterCommunication.Items.RemoveAt(ScrollBack);
            }

            lvInverterCommunication.EndUpdate();
        }

        public void Clear()
        {
            lvInverterCommunication.Items.Clear();
        }

        public IDevice Device
        {
            get => _device;
            set
            {
                if (_device != null)
                {
                    UnhookListeners();
                }

                _device = value;
                // With a null value, HookListeners returns at once, which leaves the panel
                // detached.
                HookListeners();
            }
        }

        public int ScrollBack { get; set; }

        public bool ShowColumnHeaders
        {
            // Only Nonclickable counts as shown, so a Clickable header style also reads as false.
            get => lvInverterCommunication.HeaderStyle == ColumnHeaderStyle.Nonclickable;
            set => lvInverterCommunication.HeaderStyle = value ? ColumnHeaderStyle.Nonclickable : ColumnHeaderStyle.None;
        }

        public bool HoldOff { get; set; }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lvInverterCommunication = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // lvInverterCommunication
            // 
            this.lvInverterCommunication.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.lvInverterCommunication.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lvInverterCommunication.Font = new System.Drawing.Font("Consolas", 8.25F);
            this.lvInverterCommunication.FullRowSelect = true;
            this.lvInverterCommunication.GridLines = true;
            this.lvInverterCommunication.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lvInverterCommunication.Location = new System.Drawing.Point(0, 0);
            this.lvInverterCommunication.Name = "lvInverterCommunication";
            this.lvInverterCommunication.Size = new System.Drawing.Size(799, 235);
            this.lvInverterCommunication.TabIndex = 1;
            this.lvInverterCommunication.UseCompatibleStateImageBehavior = false;
            this.lvInverterCommunication.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Direction";
            this.columnHeader1.Width = 69;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Command / Response";
            this.columnHeader2.Width = 1500;
            // 
            // InverterCommunicationPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lvInverterCommunication);
            this.Name = "InverterCommunicationPanel";
            this.Size = new System.Drawing.Size(799, 235);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
