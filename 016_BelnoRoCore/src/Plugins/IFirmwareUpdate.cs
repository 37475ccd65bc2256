/*
 * Updates firmware on the devices listed in SupportedBootloaderDevices. GetVersionInformation
 * returns an IFirmwareInformation through a callback. Update and Download report progress to the
 * given monitor and finish through a callback with a BMSPrepeareResult and ResultInformation. One
 * Update overload names a firmware file and the other does not.
 */
using BelnoRo.Core.Logging;
using System;
using System.Windows.Forms;

namespace BelnoRo.Core.Plugins
{
	public interface IFirmwareUpdate
	{
        string[] AvailableFirmwareFiles { get; }

        BootloadDevice[] SupportedBootloaderDevices { get; }

        bool GetVersionInformation(BootloadDevice device, Action<object, IFirmwareInformation, ResultInformation> versionInfo);

        /// <summary>
        /// If startWaitTimeout is not passed, it defaults to -1.
        /// </summary>
        bool Update(BootloadDevice device, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1);

        bool Update(BootloadDevice device, string firmwareFile, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1);

        bool Download(BootloadDevice device, string fileLocation, IProgressMonitor progressMonitor, Action<BMSPrepeareResult, ResultInformation> callback, int startWaitTimeout = -1);

        Form GetUpdateForm(BootloadDevice device);
    }
}
