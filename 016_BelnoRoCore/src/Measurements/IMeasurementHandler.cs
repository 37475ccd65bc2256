/*
 * Receives what happens during a test run: timer ticks with elapsed milliseconds, channel button
 * presses, and discharge, charge, BMS and idle events tagged by their enum value. It also takes
 * log messages by MessageType, clears log errors, and reports whether discharge is active.
 */
using BelnoRo.Core.Devices.Channels;

namespace BelnoRo.Core.Measurements
{
	public interface IMeasurementHandler
	{
        #region Events

        void Tick(int msPassed);

        void ButtonEvent(ChannelButtonEventArgs args);

        void DischargeEvent(DischargeEvents evt, System.EventArgs args);

        void ChargeEvent(ChargeEvents evt, System.EventArgs args);

        void BMSEvent(BMSEvents evt, System.EventArgs args);

        void IdleEvent(IdleEvents evt, System.EventArgs args);

        void LogMessage(MessageType type, string message);

        void ClearLogError();

		/// <summary>
		/// Indicated the platform is actively discharging
		/// </summary>
		bool DischargeStarted { get; }
        #endregion
    }
}
