using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace BelnoRo.Core.Windows.WMI
{
    /// <summary>
    /// The properties of one WMI object, printed as "Name: value" pairs; records sort by that text.
    /// </summary>
    public abstract class WmiRecord : IComparable
    {
        private readonly KeyValuePair<string, object>[] _properties;

        protected WmiRecord(ManagementBaseObject source)
        {
            _properties = source.Properties.Cast<PropertyData>()
                .Where(p => p.Value != null)
                .Select(p => new KeyValuePair<string, object>(p.Name, p.Value is Array a ? string.Join(";", a.Cast<object>()) : p.Value))
                .ToArray();
        }

        protected string this[string name] => _properties.FirstOrDefault(p => p.Key == name).Value?.ToString();

        public int CompareTo(object obj) => string.Compare(ToString(), obj?.ToString(), StringComparison.OrdinalIgnoreCase);

        public override string ToString() => string.Join(", ", _properties.Select(p => p.Key + ": " + p.Value));
    }

    public sealed class Process : WmiRecord
    {
        internal Process(ManagementBaseObject source) : base(source) { }

        public string ExecutablePath => this["ExecutablePath"];
    }

    public sealed class Processor : WmiRecord { internal Processor(ManagementBaseObject source) : base(source) { } }

    public sealed class ComputerSystem : WmiRecord { internal ComputerSystem(ManagementBaseObject source) : base(source) { } }

    public sealed class OperatingSystem : WmiRecord { internal OperatingSystem(ManagementBaseObject source) : base(source) { } }

    public sealed class BaseBoard : WmiRecord { internal BaseBoard(ManagementBaseObject source) : base(source) { } }

    public sealed class VideoController : WmiRecord { internal VideoController(ManagementBaseObject source) : base(source) { } }

    public sealed class Product : WmiRecord { internal Product(ManagementBaseObject source) : base(source) { } }

    public sealed class USBController : WmiRecord { internal USBController(ManagementBaseObject source) : base(source) { } }

    public sealed class USBControllerDevice : WmiRecord { internal USBControllerDevice(ManagementBaseObject source) : base(source) { } }

    public sealed class PnPEntity : WmiRecord { internal PnPEntity(ManagementBaseObject source) : base(source) { } }

    public sealed class Driver : WmiRecord { internal Driver(ManagementBaseObject source) : base(source) { } }

    public sealed class Service : WmiRecord { internal Service(ManagementBaseObject source) : base(source) { } }
}
