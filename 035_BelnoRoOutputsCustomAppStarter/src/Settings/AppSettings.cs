/*
 * Defines the persisted settings: a list of applications, each with a name, a program path and an
 * argument array, with attributes that give localized labels, a custom path editor and display
 * converters. CustomAppSettings turns the whole list into XML with GetXML and reads it back with
 * ParseXML.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.GUI.PropertyGrid;
using BelnoRo.Outputs.CustomAppStarter.GUI;
using BelnoRo.Text.Localization;

namespace BelnoRo.Outputs.CustomAppStarter.Settings
{
    /// <summary>
    /// AppSettingsObjectConverter renders an entry as "Name: …, File: …, Arguments: a;b" and parses
    /// that same form back.
    /// </summary>
    [Serializable]
    [TypeConverter(typeof(AppSettingsObjectConverter))]
    public class AppSettings
    {
        [LocalizedCategory("catCustomAppSettings", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDisplayName("nameAppName", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDescription("descAppName", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        public string Name { get; set; }

        [Editor(typeof(ApplicationFileNameEditor), typeof(UITypeEditor))]
        [LocalizedCategory("catCustomAppSettings", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDisplayName("nameAppPath", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDescription("descAppPath", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        public string ApplicationPath { get; set; }

        /// <summary>
        /// Defaults to an empty array, not null.
        /// </summary>
        [TypeConverter(typeof(StringArrayConverter))]
        [LocalizedCategory("catCustomAppSettings", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDisplayName("nameAppArguments", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDescription("descAppArguments", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        public string[] ApplicationArguments { get; set; } = new string[0];
    }


    [Serializable]
    public class CustomAppSettings
    {
        /// <summary>
        /// The list converter shows only the item count, plus one read-only row for each item whose
        /// Name is not null.
        /// </summary>
        [TypeConverter(typeof(AppSettingsTypeConverter))]
        [Editor(typeof(LargeCollectionEditor), typeof(UITypeEditor))]
        [LocalizedCategory("catCustomAppSettings", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDisplayName("nameCustomApps", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        [LocalizedDescription("descCustomApps", "BelnoRo.Outputs.CustomAppStarter.Resource")]
        public List<AppSettings> Applications { get; set; } = new List<AppSettings>();

        public string GetXML()
        {
            return this.Serialize();
        }

        public static CustomAppSettings ParseXML(string xml)
        {
            // On failure the out value is dropped and null is returned, so callers must check for
            // null.
            var success = xml.Deserialize<CustomAppSettings>(out var parsed);
            if (!success) return null;
            return parsed;
        }
    }
}
