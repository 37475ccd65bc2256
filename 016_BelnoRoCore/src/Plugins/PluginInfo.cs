/*
 * Describes a loaded plugin for listing. The constructor creates an instance of the plugin to copy
 * its name, description, author and version. It then copies the path, type name and GUID from the
 * AvailablePlugin and records the signed and validated flags it was given.
 */
using BelnoRo.Core.Plugins.Types;
using System;
using System.Data.Common;
using System.IO;

namespace BelnoRo.Core.Plugins
{
    public class PluginInfo<T> : IPluginInfo
        where T : IPlugin
    {
        internal PluginInfo(AvailablePlugin<T> availablePlugin, Boolean signed, Boolean valid)
        {
            SetPluginInfo(availablePlugin);
            SetAssemblyInfo(availablePlugin);
            Signed = signed;
            Validated = valid;
        }

        private void SetPluginInfo(AvailablePlugin<T> availablePlugin)
        {
            // The instance is created only to read its metadata and is not kept. Each PluginInfo
            // therefore runs the plugin's construction once.
            T tempPlugin = availablePlugin.CreateNewInstance();
            this.Name = tempPlugin.Name;
            this.Description = tempPlugin.Description;
            this.Author = tempPlugin.Author;
            this.Version = tempPlugin.Version;
        }

        private void SetAssemblyInfo(AvailablePlugin<T> availablePlugin)
        {
            this.FilePath = availablePlugin.AssemblyPath;
            // Stores the type's full name from ToString, not the assembly's display name.
            this.FullAssemblyName = availablePlugin.PluginType.ToString();
            this.GUID = availablePlugin.GUID;
        }

        public String FilePath { get; private set; }

        public String FullAssemblyName { get; private set; }

        public String GUID { get; private set; }

        public String Name { get; private set; }

        public String Version { get; private set; }

        public String Description { get; private set; }

        public String Author { get; private set; }

        public Boolean Signed { get; }

        public Boolean Validated { get; }

        public override string ToString()
        {
            // Shows only the file name of the path, followed by the type name, Name, Description
            // and GUID.
            return Utils.Format("{0:+40}:{1} ({2} - {3} - {4})", Path.GetFileName(FilePath), FullAssemblyName, Name, Description, GUID);
        }
    }
}
