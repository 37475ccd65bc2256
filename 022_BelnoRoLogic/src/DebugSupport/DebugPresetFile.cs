/*
 * Maps named debug presets to XML files in the debug presets data folder and moves DebugVariables
 * between those files and battery slots. A preset is identified only by its file name without
 * extension. Its variables are read from disk anew on each access, and Apply and Current set and
 * read the set a slot uses.
 */
using System.Linq;
using System.IO;
using System.Linq.Expressions;
using BelnoRo.Core;
using BelnoRo.Logic.Devices;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic.DebugSupport
{
    public class DebugPresetFile
    {
        string _fullPath;
        public DebugPresetFile(string name)
        {
            // The name becomes the file stem, so "cold" maps to cold.xml in the presets folder,
            // and Name recovers it from this path.
            _fullPath = Path.Combine(Settings.DebugPresetsDataFolder, name + ".xml");
        }

        public string Name { get { return Path.GetFileNameWithoutExtension(_fullPath); } }
        public string FullPath { get { return _fullPath; } }

        public DebugVariables Variables
        {
            get
            {
                // Deserializes on every get, so each caller receives a fresh object whose edits
                // stay private until saved.
                var vars = DebugVariables.Load(_fullPath);
                // Name is stamped here because it is excluded from the XML.
                vars.Name = Name;
                return vars;
            }
        }

        public override string ToString()
        {
            return Name;
        }

        public static DebugVariables Current(IBatterySlot batterySlot)
        {
            return (batterySlot as BatterySlot).CurrentDebugVariables;
        }

        public static void Apply(DebugVariables variables, IBatterySlot batterySlot)
        {
            (batterySlot as BatterySlot).CurrentDebugVariables = variables;
        }

        public static DebugPresetFile[] AllPresets
        {
            get
            {
                // The folder is created first because Directory.GetFiles throws when the folder
                // does not exist; an empty folder yields an empty array.
                CheckForDataDirectory();

                return Directory.GetFiles(Settings.DebugPresetsDataFolder, "*.xml")
                    .Select(path => new DebugPresetFile(Path.GetFileNameWithoutExtension(path))).ToArray();
            }
        }

        private static void CheckForDataDirectory()
        {
            if (!Directory.Exists(Settings.DebugPresetsDataFolder))
            {
                Utils.CreatePublicDirectory(Settings.DebugPresetsDataFolder, true);
            }
        }
    }
}
