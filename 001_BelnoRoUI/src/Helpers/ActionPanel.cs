/*
 * Hosts the start/pause, stop, charge-battery and quick-test buttons of one battery slot, and
 * exposes their clicks as the panel's own events. Subscribers are attached straight to the button
 * Click events. UpdatePossibleActions enables each button from the slot's AllowedCommands and a
 * caller flag. The start/pause and stop buttons draw their own pressed look: mouse and key
 * handlers track a pressed state for each button and switch the image index between the two
 * pictures in that button's image list.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using BelnoRo.Logic;
using BelnoRo.Logic.StateMachine;

namespace BelnoRo.UI.Helpers
{
    public class ActionPanel : UserControl
    {
        /// <summary>
        /// Values double as image indexes: Up is 0, the normal picture, and Down is 1, the pressed
        /// picture, matching the order of the keys set in each image list.
        /// </summary>
        private enum ImageButtonState
        {
            Up,
            Down
        }

        /// <summary>
        /// Pressed state of the start/pause button, set on press and cleared on release; enter,
        /// leave and move only redraw from it without changing it.
        /// </summary>
        private ImageButtonState _ibsStartPause;
        private ImageButtonState _ibsStop;

        private IContainer components;
        private Button btChargeBattery;
        private Button btStartPause;
        private ImageList imgListPlay;
        private Button btStop;
        private ImageList imgListStop;
        private Button btQuickTest;

        /// <summary>
        /// Forwards add and remove to the button's Click, so handlers receive the button, not the
        /// panel, as sender.
        /// </summary>
        public event EventHandler StartClicked
        {
            add
            {
                this.btStartPause.Click += value;
            }

            remove
            {
                this.btStartPause.Click -= value;
            }
        }

        public event EventHandler StopClicked
        {
            add
            {
                this.btStop.Click += value;
            }

            remove
            {
                this.btStop.Click -= value;
            }
        }

        public event EventHandler ChargeBatteryClicked
        {
            add
            {
                this.btChargeBattery.Click += value;
            }

            remove
            {
                this.btChargeBattery.Click -= value;
            }
        }

        public event EventHandler QuickTestClicked
        {
            add
            {
                this.btQuickTest.Click += value;
            }

            remove
            {
                this.btQuickTest.Click -= value;
            }
        }

        public ActionPanel()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A null slot or null AllowedCommands disables every button, because each null test falls
        /// back to false; enable set to false does the same whatever the commands allow.
        /// </summary>
        internal void UpdatePossibleActions(IBatterySlot slot, bool enable)
        {
            JalmetecCommands allowedCommands = slot?.AllowedCommands;

            this.btStartPause.Enabled = enable && (allowedCommands?.CanStartAnalysis ?? false);
            // Charging is allowed when either analysis or recovery may start, e.g.
            // CanStartAnalysis false and CanStartRecovery true still enables this button.
            this.btChargeBattery.Enabled = enable && (allowedCommands?.CanStartAnalysis == true || (allowedCommands?.CanStartRecovery ?? false));
            this.btStop.Enabled = enable && (allowedCommands?.CanStop ?? false);
            this.btQuickTest.Enabled = enable && (allowedCommands?.CanStartQuickTest ?? false);
        }

        /// <summary>
        /// Update forces an immediate repaint, so the new image shows before the next event is
        /// handled.
        /// </summary>
        private static void UpdateButton(ButtonBase sender, ImageButtonState state)
        {
            sender.ImageIndex = (int)state;
            sender.Update();
        }

        private void btStartPause_MouseDown(object sender, MouseEventArgs e)
        {
            this._ibsStartPause = ImageButtonState.Down;
            UpdateButton(this.btStartPause, this._ibsStartPause);
        }

        private void btStartPause_KeyDown(object sender, KeyEventArgs e)
        {
            this._ibsStartPause = ImageButtonState.Down;
            UpdateButton(this.btStartPause, this._ibsStartPause);
        }

        /// <summary>
        /// Leaving while pressed shows the Up image but keeps the pressed state, so re-entering
        /// restores the Down image.
        /// </summary>
        private void btStartPause_MouseLeave(object sender, EventArgs e)
        {
            if (this._ibsStartPause == ImageButtonState.Down)
            {
                UpdateButton(this.btStartPause, ImageButtonState.Up);
            }
        }

        private void btStartPause_MouseEnter(object sender, EventArgs e)
        {
            if (this._ibsStartPause == ImageButtonState.Down)
            {
                UpdateButton(this.btStartPause, ImageButtonState.Down);
            }
        }

        private void btStartPause_MouseUp(object sender, MouseEventArgs e)
        {
            this._ibsStartPause = ImageButtonState.Up;
            UpdateButton(this.btStartPause, this._ibsStartPause);
        }

        private void btStartPause_KeyUp(object sender, KeyEventArgs e)
        {
            this._ibsStartPause = ImageButtonState.Up;
            UpdateButton(this.btStartPause, this._ibsStartPause);
        }

        /// <summary>
        /// This only matters while pressed. Coordinates are relative to the button, so any point
        /// outside 1..Width-1 and 1..Height-1 counts as outside; e.g. with Width 80, X 80 or X 0
        /// shows Up and X 40 shows Down.
        /// </summary>
        private void btStartPause_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._ibsStartPause != ImageButtonState.Down)
            {
                return;
            }

            if (e.X <= 0 || e.Y <= 0 || e.X >= this.btStartPause.Width || e.Y >= this.btStartPause.Height)
            {
                UpdateButton(this.btStartPause, ImageButtonState.Up);
            }
            else
            {
                UpdateButton(this.btStartPause, ImageButtonState.Down);
            }
        }

        /// <summary>
        /// The stop button repeats the start/pause scheme with its own state field, so one button's
        /// press does not affect the other's image.
        /// </summary>
        private void btStop_MouseDown(object sender, MouseEventArgs e)
        {
            this._ibsStop = ImageButtonState.Down;
            UpdateButton(this.btStop, this._ibsStop);
        }

        private void btStop_KeyDown(object sender, KeyEventArgs e)
        {
            this._ibsStop = ImageButtonState.Down;
            UpdateButton(this.btStop, this._ibsStop);
        }

        private void btStop_MouseUp(object sender, MouseEventArgs e)
        {
            this._ibsStop = ImageButtonState.Up;
            UpdateButton(this.btStop, this._ibsStop);
        }

        private void btStop_KeyUp(object sender, KeyEventArgs e)
        {
            this._ibsStop = ImageButtonState.Up;
            UpdateButton(this.btStop, this._ibsStop);
        }

        private void btStop_MouseMove(object sender, MouseEventArgs e)
        {
            if (this._ibsStop != ImageButtonState.Down)
            {
                return;
            }

            if (e.X <= 0 || e.Y <= 0 || e.X >= this.btStop.Width || e.Y >= this.btStop.Height)
            {
                UpdateButton(this.btStop, ImageButtonState.Up);
            }
            else
            {
                UpdateButton(this.btStop, ImageButtonState.Down);
            }
        }

        private void btStop_MouseEnter(object sender, EventArgs e)
        {
            if (this._ibsStop == ImageButtonState.Down)
            {
                UpdateButton(this.btStop, ImageButtonState.Down);
            }
        }

        private void btStop_MouseLeave(object sender, EventArgs e)
        {
            if (this._ibsStop == ImageButtonState.Down)
            {
                UpdateButton(this.btStop, ImageButtonState.Up);
            }
        }

        /// <summary>
        /// The components container owns the two image lists; the buttons are child controls and
        /// are released by the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ActionPanel));
            this.btChargeBattery = new System.Windows.Forms.Button();
            this.imgListPlay = new System.Windows.Forms.ImageList(this.components);
            this.imgListStop = new System.Windows.Forms.ImageList(this.components);
            this.btQuickTest = new System.Windows.Forms.Button();
            this.btStartPause = new System.Windows.Forms.Button();
            this.btStop = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btChargeBattery
            // 
            resources.ApplyResources(this.btChargeBattery, "btChargeBattery");
            this.btChargeBattery.Name = "btChargeBattery";
            this.btChargeBattery.UseVisualStyleBackColor = true;
            // 
            // imgListPlay
            // 
            this.imgListPlay.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListPlay.ImageStream")));
            this.imgListPlay.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListPlay.Images.SetKeyName(0, "Play.gif");
            this.imgListPlay.Images.SetKeyName(1, "Play_pressed.gif");
            // 
            // imgListStop
            // 
            this.imgListStop.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgListStop.ImageStream")));
            this.imgListStop.TransparentColor = System.Drawing.Color.Transparent;
            this.imgListStop.Images.SetKeyName(0, "Stop.gif");
            this.imgListStop.Images.SetKeyName(1, "Stop_pressed.gif");
            // 
            // btQuickTest
            // 
            resources.ApplyResources(this.btQuickTest, "btQuickTest");
            this.btQuickTest.Name = "btQuickTest";
            this.btQuickTest.UseVisualStyleBackColor = true;
            // 
            // btStartPause
            // 
            resources.ApplyResources(this.btStartPause, "btStartPause");
            this.btStartPause.ImageList = this.imgListPlay;
            this.btStartPause.Name = "btStartPause";
            this.btStartPause.UseVisualStyleBackColor = true;
            this.btStartPause.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btStartPause_KeyDown);
            this.btStartPause.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btStartPause_KeyUp);
            this.btStartPause.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btStartPause_MouseDown);
            this.btStartPause.MouseEnter += new System.EventHandler(this.btStartPause_MouseEnter);
            this.btStartPause.MouseLeave += new System.EventHandler(this.btStartPause_MouseLeave);
            this.btStartPause.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btStartPause_MouseMove);
            this.btStartPause.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btStartPause_MouseUp);
            // 
            // btStop
            // 
            resources.ApplyResources(this.btStop, "btStop");
            this.btStop.ImageList = this.imgListStop;
            this.btStop.Name = "btStop";
            this.btStop.UseVisualStyleBackColor = true;
            this.btStop.KeyDown += new System.Windows.Forms.KeyEventHandler(this.btStop_KeyDown);
            this.btStop.KeyUp += new System.Windows.Forms.KeyEventHandler(this.btStop_KeyUp);
            this.btStop.MouseDown += new System.Windows.Forms.MouseEventHandler(this.btStop_MouseDown);
            this.btStop.MouseEnter += new System.EventHandler(this.btStop_MouseEnter);
            this.btStop.MouseLeave += new System.EventHandler(this.btStop_MouseLeave);
            this.btStop.MouseMove += new System.Windows.Forms.MouseEventHandler(this.btStop_MouseMove);
            this.btStop.MouseUp += new System.Windows.Forms.MouseEventHandler(this.btStop_MouseUp);
            // 
            // ActionPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btQuickTest);
            this.Controls.Add(this.btChargeBattery);
            this.Controls.Add(this.btStartPause);
            this.Controls.Add(this.btStop);
            this.MaximumSize = new System.Drawing.Size(269, 123);
            this.MinimumSize = new System.Drawing.Size(269, 123);
            this.Name = "ActionPanel";
            this.ResumeLayout(false);

        }
    }
}
