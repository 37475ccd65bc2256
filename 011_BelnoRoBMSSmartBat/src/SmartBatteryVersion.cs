/*
 * Holds a Smart Battery protocol version and whether packet error checking is used, in a form XML
 * serialization can round-trip. The Version object is skipped by the serializer, and
 * StringProtocolVersion carries it as text and rebuilds it on load.
 */
using System;
using System.Xml.Serialization;

namespace BelnoRo.BMS.SmartBat
{
    [Serializable]
    public class SmartBatteryVersion
    {
        /// 
        /// standard constructer - 
        /// 
        public SmartBatteryVersion()
        { 
            // A parameterless Version is 0.0, so a new instance serializes as "0.0".
            ProtocolVersion = new Version();
        }

        /// 
        /// Constructor from a protocol number
        /// 
        public SmartBatteryVersion(Int32 version)
        {
            // An int matching no case leaves ProtocolVersion null and UsePEC false.
            switch ((SmartBatteryProtocol)version)
            { 
                case SmartBatteryProtocol.SBS_1_0:
                    ProtocolVersion = new Version(1,0);
                    UsePEC = false;
                    break;

                case SmartBatteryProtocol.SBS_1_1:
                    ProtocolVersion = new Version(1, 1);
                    UsePEC = false;
                    break;

                // Same 1.1 version as SBS_1_1; only the PEC flag differs.
                case SmartBatteryProtocol.SBS_1_1_PEC:
                    ProtocolVersion = new Version(1, 1);
                    UsePEC = true;
                    break;
            }
        }

        /// 
        /// Protocol version as x.x or TAG supported
        /// 
        [XmlIgnore]
        public Version ProtocolVersion { get; set; }

        [XmlElement("ProtocolVersion")]
        public String StringProtocolVersion
        {
            get
            {
                return ProtocolVersion.ToString();
            }
            set
            {
                // For example, "1.1" parses to Version(1, 1).
                ProtocolVersion = new Version(value);
            }
        }

        /// 
        /// Flag representing the use of a packet error code
        /// 
        public Boolean UsePEC { get; set; }
    }
}
