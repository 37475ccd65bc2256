/*
 * Holds the adjustable debug values for a battery slot, which are serialized to XML as a named
 * preset and stored or loaded through DebugPresetFile.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;
using BelnoRo.Logic.Devices;
using BelnoRo.Core.GUI.Extensions;

namespace BelnoRo.Logic.DebugSupport
{
    [Serializable]
    public class DebugVariables
    {
        public const string DefaultName = "<default>";
        
        private const string CategoryBMS = "BMS Variable";
       
        public DebugVariables()
        {
            Name = DefaultName;
        }

        /// <summary>
        /// Not serialized: it is filled from the file name on load and chooses the target file on
        /// Save.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public string Name { get; set; }

        [Browsable(true)]
        [DisplayName("BMS Temperature")]
        [Description("Add or take extra offset from the BMS temperature")]
        [Category(CategoryBMS)]
        public double BMSTemperatureOffset { get; set; }
        
        public void Apply(IBatterySlot batterySlot)
        {
            DebugPresetFile.Apply(this, batterySlot);
        }

        internal static DebugVariables Load(string path)
        {
            // FileMode.Open requires the preset file to exist already.
            return path.DeserializesFromFile<DebugVariables>(System.IO.FileMode.Open);
        }

        public void Save()
        {
            var file = new DebugPresetFile(Name);
            // FileMode.Create writes a new file or overwrites an existing preset of the same name.
            this.SerializeToFile(file.FullPath, System.IO.FileMode.Create);
        }
    }
}
