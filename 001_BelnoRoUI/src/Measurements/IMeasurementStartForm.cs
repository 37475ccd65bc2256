/*
 * Contract for a modal dialog that starts a battery slot measurement and reports the chosen
 * action, charge phases and cycle count.
 */
using System.Windows.Forms;
using BelnoRo.Logic;
using BelnoRo.Logic.Data;

namespace BelnoRo.UI.Measurements
{
	internal interface IMeasurementStartForm
	{
		AnalysisParameters AnalysisParameters { get; set; }
		/// <summary>
		/// These members match the signatures of Form's own members, so a Form subclass implements
		/// them without extra code.
		/// </summary>
		event FormClosedEventHandler FormClosed;
		DialogResult ShowDialog( IWin32Window owner );
		IBatterySlot BatterySlot { get; }
		StartAction StartAction { get; }
		bool StartClicked { get; }
		bool ViewClicked { get; }
		bool AdvancedScanClicked { get;}
		bool AdvancedParametersClicked { get;}
		bool SimpleClicked { get;}
		bool DoPreCharge{ get; }
		bool DoDischarge{ get; }
		bool DoReCharge{ get; }
		bool MeasureChargeCurrent { get; }
		bool DoBMSTracking { get;} 
		int CycleCount { get;}
		void ChangeMeasurementParameters( MeasurementParameters parms );
		bool IsDisposed { get; }
		void Close();
	}
}
