using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Tests.DemoAnalyzer
{
    /// <summary>
    /// The program's device side started as `/DEMO` starts it, in an application domain of its own
    /// (DeviceManager starts once per process); it plays the battery slot that handles the events of
    /// the demo channel, recording each event with its voltage and Ah.
    /// </summary>
    public class DemoProgram : MarshalByRefObject, IMeasurementHandler
    {
        private readonly BlockingCollection<Tuple<string, double, double>> _events = new BlockingCollection<Tuple<string, double, double>>();
        private ICombinedChannel _channel;

        /// <summary>
        /// As MeasurementSlotManager.Initialize(monitor, demoOnly: true) calls DeviceManager.
        /// </summary>
        public void StartAsDemo()
        {
            var connected = new BlockingCollection<IDevice>();
            DeviceManager.OverrideMessageCatcher = parser => { };
            DeviceManager.Initialize(false, connected.Add, device => { }, true);
            DeviceManager.StartInitialize();
            if (!connected.TryTake(out var demo, 10000)) throw new TimeoutException("no device connected");
            _channel = (ICombinedChannel)demo.MeasurmentChannels.Single();
            _channel.Initialize(this);
        }

        /// <summary>
        /// Discharges at the current until the given number of data points came; returns their
        /// loaded voltages and Ah.
        /// </summary>
        public double[][] Discharge(double current, int points)
        {
            if (!_channel.PrepareDischarging(new DischargeOptions())) throw new InvalidOperationException("discharge refused");
            Next("PrepareReady");
            _channel.SetDischargeCurrent(current);
            var data = Enumerable.Range(0, points).Select(i => Next("DischargeData")).ToArray();
            _channel.StopDischarge();
            Next("Stopped");
            return new[] { data.Select(d => d.Item2).ToArray(), data.Select(d => d.Item3).ToArray() };
        }

        public double[][] Charge(int points)
        {
            if (!_channel.StartCharging(42, true, true)) throw new InvalidOperationException("charge refused");
            Next("StartSuccess");
            var data = Enumerable.Range(0, points).Select(i => Next("ChargeData")).ToArray();
            _channel.StopCharging();
            Next("Stopped");
            return new[] { data.Select(d => d.Item2).ToArray(), data.Select(d => d.Item3).ToArray() };
        }

        public void Stop() => DeviceManager.StopDemoDevices();

        private Tuple<string, double, double> Next(string name)
        {
            Tuple<string, double, double> item;
            do
            {
                if (!_events.TryTake(out item, 10000)) throw new TimeoutException("no " + name);
            } while (item.Item1 != name);
            return item;
        }

        public void DischargeEvent(DischargeEvents evt, EventArgs args)
        {
            var data = (args as DischargeDataEventArgs)?.Data;
            _events.Add(Tuple.Create(evt.ToString(), data?.VBatLoad ?? 0, data?.Capacity_Ah ?? 0));
        }

        public void ChargeEvent(ChargeEvents evt, EventArgs args)
        {
            var data = (args as ChargeDataEventArgs)?.Data;
            _events.Add(Tuple.Create(evt.ToString(), data?.VBat ?? 0, data?.Capacity_Ah ?? 0));
        }

        public void Tick(int msPassed) { }
        public void ButtonEvent(ChannelButtonEventArgs args) { }
        public void BMSEvent(BMSEvents evt, EventArgs args) { }
        public void IdleEvent(IdleEvents evt, EventArgs args) { }
        public void LogMessage(MessageType type, string message) { }
        public void ClearLogError() { }
        public bool DischargeStarted => _channel.IsDischarging;
    }
}
