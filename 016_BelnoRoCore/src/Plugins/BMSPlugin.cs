/*
 * Base class for BMS plugins that lets only one operation at a time run on a battery management
 * channel. Each public operation claims the channel and stores its own name in an atomic slot. It
 * then passes the work to a protected hook that subclasses override. The hook gets a completion
 * callback that logs failures, releases the slot and the channel, and then passes the result to
 * the caller. If a hook returns false, the wrapper releases at once, so the default hooks leave
 * nothing claimed. Channel and BatterySlot are assigned only by Reset, so Reset binds the channel
 * that later operations claim and log to.
 */
using BelnoRo.Core.Atomics;
using BelnoRo.Core.Data.Dynamics;
using BelnoRo.Core.Devices;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Logic;
using BelnoRo.Core.Measurements;
using BelnoRo.Core.UISupport;
using System;

namespace BelnoRo.Core.Plugins
{
    public abstract class BMSPlugin : IBMSPlugin
    {
        /// <summary>
        /// Holds the name of the operation that currently owns the plugin, or null when idle. Claim
        /// sets it, Release and Reset clear it, and ProcessingMethod exposes it.
        /// </summary>
        private readonly AtomicObject<string> _processing = new AtomicObject<string>();
        
        /// <summary>
        /// Subclasses may override this to report a state. The base version returns the same fixed
        /// text.
        /// </summary>
        public virtual string BmsPluginState { get; } = "Stateless Plugin";

        protected BMSPlugin(string name, string guid, string description, string author, string version, string[] supportedChips)
        {
            Name = name;
            SettingsGUID = guid;
            Description = description;
            Author = author;
            Version = version;
            SupportedChips = supportedChips;
        }

        #region Equality, simple properties and events

        public string Name { get; }
        public string SettingsGUID { get; }
        public string Description { get; }
        public string Author { get; }
        public string Version { get; }
        public bool DebugLogging { get; set; }


        public event SaveBMSTrackingData BMSTrackingData;
        /// <summary>
        /// Raises the tracking event for subclasses. The null-conditional call means having no
        /// subscribers is not an error.
        /// </summary>
        protected virtual void DoBmsTrackingDataReceived(string guid, IBMSResponse response, BMSTrackingData data)
        {
            BMSTrackingData?.Invoke(guid, response, data);
        }

        public delegate void SaveBMSTrackingData(string pluginGuid, IBMSResponse response, BMSTrackingData pluginData);
        public delegate void SaveBMSIdentificationData(string pluginGuid, IBMSResponse response, BMSIdentificationData pluginData);
        public delegate void SaveBMSData(string pluginGuid, IBMSResponse response, string pluginData);
        public delegate void SaveBMSEventLog(string pluginGuid, IBMSResponse response, BMSEventLogData pluginData, ResultInformation result);

        #endregion Equality, simple properties and events

        #region IPlugin

        public string GeneratorName => Name;
        public string[] SupportedChips { get; }

        #endregion IPlugin


        #region Lifecycle

        /// <summary>
        /// Asks the channel for ownership first. Only an explicit refusal fails, so with no channel
        /// bound the claim succeeds. It then stores method as the owner. If Set returns a non-null
        /// name, that operation is still recorded, but the new caller takes over anyway and only a
        /// warning is logged.
        /// </summary>
        private bool Claim(string method)
        {
            if (Channel?.ClaimChannel(this) == false)
            {
                return false;
            }

            var wasProcessing = _processing.Set(method);
            if (wasProcessing != null)
            {
                Channel?.LogWarning(Source.BMSPlugin, $"BMS client claimed by:                {GetType()}.{method}()\r\n" + $"   however we where still processing: {GetType()}.{wasProcessing}()");
            }
            return true;
        }

        /// <summary>
        /// A true result from action means the hook started work that will call back and release
        /// later. False means nothing is pending, so the claim is undone here. Claim fails only
        /// when a bound channel refused, so Channel is non-null on the warning path.
        /// </summary>
        private bool DoAction(string method, Func<bool> action)
        {
            if (!Claim(method))
            {
                Channel.LogWarning(Source.BMSPlugin, "Failed to claim BMS channel for function: " + method);
                return false;
            }
            var done = action();
            if (!done) { Release(method); }
            return done;
        }

        /// <summary>
        /// Clears the owner slot and logs a mismatch when the previous owner differs from method.
        /// For example, Release("ReadBMS") while "Update" was stored gives a warning. A refused
        /// release logs a warning. With no channel bound, the check is also true, but the
        /// null-conditional warning call does nothing.
        /// </summary>
        private void Release(string method)
        {
            var wasProcessing = _processing.Reset();
            if (wasProcessing != method)
            {
                Channel?.LogWarning(Source.BMSPlugin, $"BMS plugin has been released by: {GetType()}.{method}()\r\n" + $"       it was however locked by: {GetType()}.{wasProcessing}()");
            }
            if (Channel?.ReleaseChannel(this) != true)
            {
                Channel?.LogWarning(Source.BMSPlugin, $"BMS plugin failed to release after function: {GetType()}.{method}()");
            }
        }

        /// <summary>
        /// Runs Reset again with the channel and battery slot that are already bound.
        /// </summary>
        public bool ResetState()
        {
            return Reset(Channel, BatterySlot);
        }

        /// <summary>
        /// Binds the channel and slot, then clears any owner before claiming for itself, so a stuck
        /// operation cannot block the reset. The warning here uses the channel parameter directly.
        /// </summary>
        public bool Reset(IBMSChannel channel, IBatterySlotBase batterySlot)
        {
            Channel = channel;
            BatterySlot = batterySlot;

            var wasProcessing = _processing.Reset();
            if (wasProcessing != null)
            {
                channel.LogWarning(Source.BMSPlugin, $"BMS client has been reset while processing: {GetType()}.{wasProcessing}()");
            }

            return DoAction("Reset", () =>
            {
                // _Reset is told whether an operation was interrupted. Its callback releases the
                // "Reset" claim once the hook finishes.
                return _Reset(wasProcessing != null, resp =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to reset the plugin state due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    Release("Reset");
                });
            });
        }

        /// <summary>
        /// The default reports that nothing started, so DoAction releases at once and Reset returns
        /// false.
        /// </summary>
        protected virtual bool _Reset(bool wasProcessing, Action<IBMSResponse> onDone)
        {
            return false;
        }

        #endregion Lifecycle


        #region BMS Behaviour

        public bool ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            return DoAction("ReadBMS_BatIdRegs", () =>
            {
                return _ReadBMS_BatIdRegs((guid, resp, data) =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to read the battery identification due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    // Release runs before the caller's callback. This lets that callback start the
                    // next operation without finding the plugin still claimed.
                    Release("ReadBMS_BatIdRegs");
                    callback?.Invoke(guid, resp, data);
                });
            });
        }

        protected virtual bool _ReadBMS_BatIdRegs(SaveBMSIdentificationData callback)
        {
            return false;
        }

        public bool GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            // Unlike the other read operations, this returns false while any operation is stored.
            // A dynamic data poll never takes over a running operation.
            if (_processing.Value != null)
            {
                return false;
            }

            return DoAction("GetDynamicData", () =>
            {
                return _GetDynamicData(fromInterface, (provider, resp, data) =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to read the dynamic data due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    Release("GetDynamicData");
                    // The callback is invoked without a null check, so callers must pass one.
                    callback(provider, resp, data);
                });
            });
        }

        protected virtual bool _GetDynamicData(object fromInterface, Action<IDynamicDataProvider, IBMSResponse, IDynamicData[]> callback)
        {
            return false;
        }

        public bool ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            // Like GetDynamicData, a tracking read is refused while another operation owns the
            // plugin, instead of overriding it.
            if (_processing.Value != null)
            {
                return false;
            }

            return DoAction("ReadBMS_TrackingRegs", () =>
            {
                return _ReadBMS_TrackingRegs((guid, resp, data) =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to read the tracking data due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    Release("ReadBMS_TrackingRegs");
                    callback?.Invoke(guid, resp, data);
                });
            });
        }

        protected virtual bool _ReadBMS_TrackingRegs(SaveBMSTrackingData callback)
        {
            return false;
        }

        public bool ReadBMS(SaveBMSData callback)
        {
            return DoAction("ReadBMS", () =>
            {
                return _ReadBMS((guid, resp, data) =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to read the BMS data due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    Release("ReadBMS");
                    callback?.Invoke(guid, resp, data);
                });
            });
        }

        protected virtual bool _ReadBMS(SaveBMSData callback)
        {
            return false;
        }

        public bool LogicStateChanged(LogicState state)
        {
            // The state is part of the claim name, so owner warnings show which state change held
            // the plugin.
            var method = $"LogicStateChanged({state})";
            if (!Claim(method))
            {
                return false;
            }
            // The hook reports through isCommunicating whether it started channel traffic. If it
            // did, the done callback releases the claim later.
            var result = _LogicStateChanged(state, out var isCommunicating, resp =>
            {
                if (resp?.Success != true)
                {
                    Channel.LogWarning(Source.BMSPlugin, "Failed to change logic state due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                }
                Release(method);
            });
            // No traffic was started, so no callback will release the claim. It is released here
            // instead.
            if (!isCommunicating)
            {
                Release(method); //no communication is going to occur after this statechange
            }
            return result;
        }

        /// <summary>
        /// The default does nothing and reports success without communication, so the wrapper
        /// releases at once.
        /// </summary>
        protected virtual bool _LogicStateChanged(LogicState state, out bool isCommunicating, Action<IBMSResponse> done)
        {
            isCommunicating = false;
            return true;
        }

        /// <summary>
        /// Same claim and release pattern as LogicStateChanged. stateTime and msDelta are passed to
        /// the hook unchanged.
        /// </summary>
        public bool LogicStateTick(LogicState state, int stateTime, int msDelta)
        {
            var method = $"LogicStateTick({state})";
            if (!Claim(method))
            {
                return false;
            }
            var result = _LogicStateTick(state, stateTime, msDelta, out var isCommunicating, resp =>
            {
                if (resp?.Success != true)
                {
                    Channel.LogWarning(Source.BMSPlugin, "Failed to tick the logic state due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                }
                Release(method);
            });
            if (!isCommunicating)
            {
                Release(method); //no communication is going to occur after this statechange
            }
            return result;
        }

        protected virtual bool _LogicStateTick(LogicState state, int stateTime, int msDelta, out bool isCommunicating, Action<IBMSResponse> done)
        {
            isCommunicating = false;
            return true;
        }

        public bool ReadBMSEventLog(SaveBMSEventLog callback)
        {
            return DoAction("ReadBMSEventLog", () =>
            {
                return _ReadBMSEventLog((o, resp, response, info) =>
                {
                    if (resp?.Success != true)
                    {
                        Channel.LogWarning(Source.BMSPlugin, "Failed to read the BMS event log due to error:\r\n" + (resp?.ToString() ?? "<< null >>"));
                    }
                    Release("ReadBMSEventLog");
                    callback?.Invoke(o, resp, response, info);
                });
            });
        }

        protected virtual bool _ReadBMSEventLog(SaveBMSEventLog callback)
        {
            return false;
        }

        /// <summary>
        /// Convenience overload that runs the command with a null password.
        /// </summary>
        public bool DoCommand(BmsCommand command, Action<object, IBMSResponse, ResultInformation> callback)
        {
            return DoCommand(command, null, callback);
        }

        public bool DoCommand(BmsCommand command, string password, Action<object, IBMSResponse, ResultInformation> callback)
        {
            return DoAction("DoCommand", () =>
            {
                return _DoCommand(command, password, (o, response, info) =>
                {
                    if (response?.Success != true)
                    {
                        // The warning uses info's message. When info is null, a placeholder text
                        // is used.
                        Channel.LogWarning(Source.BMSCommunication, $"Failed execute command: {command}\r\nFailed with: {info?.Message ?? "<< UNKOWN ERROR>>"}");
                    }
                    Release("DoCommand");
                    callback?.Invoke(o, response, info);
                });
            });
        }

        protected virtual bool _DoCommand(BmsCommand command, string password, Action<object, IBMSResponse, ResultInformation> callback)
        {
            return false;
        }

        public virtual bool GetVersionInformation(BootloadDevice device, Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            return DoAction("GetVersionInformation", () =>
            {
                return _GetVersionInformation(device, (o, info, result) =>
                {
                    // Success here is judged by the result type being Info, not by a BMS response.
                    // The result is dereferenced, so hooks must pass a non-null ResultInformation.
                    if (result.Type != MessageType.Info)
                    {
                        Channel.LogWarning(Source.BMSCommunication, "Failed get firmware version due to error: (title: " + result.Title + " - msg: " + result.Message + ")");
                    }
                    Release("GetVersionInformation");
                    versionInfo?.Invoke(o, info, result);
                });
            });
        }

        protected virtual bool _GetVersionInformation(BootloadDevice device, Action<object, IFirmwareInformation, ResultInformation> versionInfo)
        {
            return false;
        }

        /// <summary>
        /// startWaitTimeout defaults to -1 and is passed to the hook unchanged. The base class
        /// gives it no meaning.
        /// </summary>
        public virtual bool Update(BootloadDevice device, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            return DoAction("Update", () =>
            {
                return _Update(device, progressMonitor, (result, info) =>
                {
                    if (info.Type != MessageType.Info)
                    {
                        Channel.LogWarning(Source.BMSCommunication, "Failed to update due to error: (title: " + info.Title + " - msg: " + info.Message + ")");
                    }
                    Release("Update");
                    callback?.Invoke(result, info);
                }, startWaitTimeout);
            });
        }

        protected virtual bool _Update(BootloadDevice device, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            return false;
        }

        public virtual bool Update(BootloadDevice device, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            // The claim name "UpdateFile" differs from plain Update, so owner warnings show which
            // overload held the plugin.
            return DoAction("UpdateFile", () =>
            {
                return _Update(device, firmwareFile, progressMonitor, (result, info) =>
                {
                    if (info.Type != MessageType.Info)
                    {
                        Channel.LogWarning(Source.BMSCommunication, "Failed to update to " + System.IO.Path.GetFileName(firmwareFile) + " due to error: (title: " + info.Title + " - msg: " + info.Message + ")");
                    }
                    Release("UpdateFile");
                    callback?.Invoke(result, info);
                }, startWaitTimeout);
            });
        }

        protected virtual bool _Update(BootloadDevice device, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            return false;
        }

        /// <summary>
        /// Same pattern as the file-based Update. The warning names only the file part of
        /// fileLocation.
        /// </summary>
        public virtual bool Download(BootloadDevice device, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1)
        {
            return DoAction("Download", () =>
            {
                return _Download(device, fileLocation, progressMonitor, (result, info) =>
                {
                    if (info.Type != MessageType.Info)
                    {
                        Channel.LogWarning(Source.BMSCommunication, "Failed to download to " + System.IO.Path.GetFileName(fileLocation) + " due to error: (title: " + info.Title + " - msg: " + info.Message + ")");
                    }
                    Release("Download");
                    callback?.Invoke(result, info);
                }, startWaitTimeout);
            });
        }

        protected virtual bool _Download(BootloadDevice device, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout)
        {
            return false;
        }
        #endregion BMS Behaviour


        #region IBMSPlugin

        /// <summary>
        /// Null while no operation owns the plugin. Otherwise it holds the claim name, e.g.
        /// "ReadBMS".
        /// </summary>
        public string ProcessingMethod => _processing.Value;

        /// <summary>
        /// The capability flags below default to false. Subclasses override the ones they need.
        /// </summary>
        public virtual bool RequiresCableAdapter => false;

        public virtual bool RequiresTracking => false;

        public virtual bool RequiresChargeOnBmsRead => false;

        public virtual bool BlockAutoCloseOnFinish => false;

        public virtual bool SupportsUpdate => false;

        /// <summary>
        /// The setter is private. Channel and BatterySlot change only through Reset.
        /// </summary>
        public IBMSChannel Channel { get; private set; }
        public IBatterySlotBase BatterySlot { get; private set; }
        #endregion IBMSPlugin


        #region Plugins

        /// <summary>
        /// Subclasses supply settings persistence, settings UI, tracking interval and channel
        /// configuration.
        /// </summary>
        public abstract string GetSettingsXML();
        public abstract bool ParseSettingsXML(string settings);

        public abstract ISettingsUI SettingsUI { get; }

        public abstract int TrackingReadoutInterval { get; }

        public abstract BMSModeRegister CommunicationMode { get; }
        public abstract BMSChannelConfiguration ChannelConfiguration { get; }
        #endregion Plugins

        #region IDictifyableOutput

        public abstract System.Collections.Generic.Dictionary<string, ValidatableValue> GetResultData(string serializedData, ReadMode displayMode);

        #endregion IDictifyableOutput

        #region IBatteryIdentificationProvider

        public abstract void UsingChipMode(string chip);

        #endregion IBatteryIdentificationProvider
    }
}
