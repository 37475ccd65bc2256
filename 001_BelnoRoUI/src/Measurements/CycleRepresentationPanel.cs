/*
 * Shows progress through a multi-cycle run by switching the background image and a cycle-of-total
 * label. SetCycleInformation turns the display on, SetGuiState turns it off after the last cycle
 * completes, and Reset clears both the fields and the display.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Logic.StateMachine;
using BelnoRo.Properties;

namespace BelnoRo.UI.Measurements
{
    public partial class CycleRepresentationPanel : UserControl
    {
        private const double TextSizeRatio = 0.00615234375;
        private int _currentCycle;
        private bool _needCycle;
        private bool _lastCycle;
        private GuiBatteryState _currentState = GuiBatteryState.None;

        public CycleRepresentationPanel()
        {
            InitializeComponent();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            lbCycleCount.Left = Width / 5;
            // The font scales with panel width; a 1024-pixel-wide panel gets a 6.3-point font.
            lbCycleCount.Font = new System.Drawing.Font(lbCycleCount.Font.FontFamily,
                (float) Math.Round(Width * TextSizeRatio, 2));
            base.OnSizeChanged(e);
        }

        internal void Reset()
        {
            _currentState = GuiBatteryState.None;
            _currentCycle = 0;
            _needCycle = false;
            _lastCycle = false;
            ResetComponents();
        }

        internal void ResetComponents()
        {
            lbCycleCount.Visible = false;
            BackgroundImage = Resources.CycleDisabled;
        }

        internal void SetCycleInformation(int currentCycle, int cycleCount)
        {
            // Repeating the current cycle does nothing; after Reset this includes cycle 0.
            if(currentCycle == _currentCycle)
                return;

            _currentCycle = currentCycle;
            // For 3 cycles, cycle 2 sets _needCycle and cycle 3 sets _lastCycle, both showing the
            // label; a single-cycle run sets neither and stays disabled.
            _needCycle = currentCycle < cycleCount && cycleCount > 1;
            _lastCycle = currentCycle == cycleCount && cycleCount > 1;
            BackgroundImage = _needCycle || _lastCycle ? Resources.CycleEnabled : Resources.CycleDisabled;
            lbCycleCount.Visible = _needCycle || _lastCycle;
            lbCycleCount.Text = Core.Utils.PrintPhaseOfTotal(currentCycle, cycleCount);
        }

        internal void SetGuiState(GuiBatteryState guiState)
        {
            // This checks the previous state, so the display resets on the first state change
            // after AnalysisComplete on the last cycle.
            if (_lastCycle && _currentState == GuiBatteryState.AnalysisComplete)
            {
                ResetComponents();
            }

            _currentState = guiState;
        }
    }
}
