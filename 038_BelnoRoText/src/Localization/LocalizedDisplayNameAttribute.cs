using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace BelnoRo.Text.Localization
{
    /// <summary>
    /// Display name attribute that supports localization for Display Name. To use it you must
    /// specify the assembly, the resource name and the resource name or index
    /// in the resource to supply the Display Name's name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        /// <summary>
        /// The base display name is set to this key as well, but the override never reads it.
        /// </summary>
        private readonly string m_strResourceName;
        private readonly string m_strResourcePath;
        private readonly bool m_getEntryAssembly;

        /// <summary>
        /// Builds the DisplayNameAttribute using a localized resource containing the Display Name name.
        /// </summary>
        /// <param name="resourceName">Name of the property to retrieve</param>
        /// <param name="resourcePath">Name or path of the resource file</param>
        /// <param name="getEntryAssembly">true to get entry assembly, false to get assembly by name</param>
        public LocalizedDisplayNameAttribute(string resourceName, string resourcePath, bool getEntryAssembly = false) : base(resourceName)
        {
            // Save for later use
            m_strResourceName = resourceName;
            m_strResourcePath = resourcePath;
            m_getEntryAssembly = getEntryAssembly;
        }

        /// <summary>
        /// Overrides the base method to retrieve the value from a resource file
        /// </summary>
        public override string DisplayName
        {
            get
            {
                // Resolved on every read so a language switch on the thread shows up without
                // recreating the attribute.
                Assembly ass = Helper.GetAssembly(m_strResourcePath, m_getEntryAssembly);
                ResourceManager rm = new ResourceManager(m_strResourcePath, ass);

                // Returns null when the key is absent from the resources, rather than falling back
                // to the key.
                return rm.GetString(m_strResourceName);
            }
        }
    }
}
