using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BelnoRo.Core.Windows.WMI
{
    /// <summary>
    /// Lists of this machine's hardware and software, read from WMI on every call. Where WMI is not
    /// available (Mono) the calls throw, as the callers expect of a failing query.
    /// </summary>
    public static class SystemInformationProvider
    {
        public static IEnumerable<Process> Processes => Query("Win32_Process", o => new Process(o));
        public static IEnumerable<Processor> Processors => Query("Win32_Processor", o => new Processor(o));
        public static IEnumerable<ComputerSystem> ComputerSystems => Query("Win32_ComputerSystem", o => new ComputerSystem(o));
        public static IEnumerable<OperatingSystem> OperatingSystems => Query("Win32_OperatingSystem", o => new OperatingSystem(o));
        public static IEnumerable<BaseBoard> BaseBoards => Query("Win32_BaseBoard", o => new BaseBoard(o));
        public static IEnumerable<VideoController> VideoControllers => Query("Win32_VideoController", o => new VideoController(o));
        public static IEnumerable<Product> Products => Query("Win32_Product", o => new Product(o));
        public static IEnumerable<USBController> USBControllers => Query("Win32_USBController", o => new USBController(o));
        public static IEnumerable<USBControllerDevice> USBControllerDevices => Query("Win32_USBControllerDevice", o => new USBControllerDevice(o));
        public static IEnumerable<PnPEntity> PnPEntities => Query("Win32_PnPEntity", o => new PnPEntity(o));
        public static IEnumerable<Driver> Drivers => Query("Win32_SystemDriver", o => new Driver(o));
        public static IEnumerable<Service> Services => Query("Win32_Service", o => new Service(o));

        private static IEnumerable<T> Query<T>(string wmiClass, Func<ManagementBaseObject, T> create)
        {
            using (var searcher = new ManagementObjectSearcher("SELECT * FROM " + wmiClass))
            using (var results = searcher.Get())
                return results.Cast<ManagementBaseObject>().Select(create).ToList();
        }
    }
}
