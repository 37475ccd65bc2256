using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace BelnoRo.Text.Localization
{
    /// <summary>
    /// Description attribute that supports localization for the description. To use it you must
    /// specify the assembly, the resource name and the resource name or index
    /// in the resource to supply the Description's name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        /// <summary>
        /// The base description is also set to this key, yet the override always looks it up in the
        /// resources.
        /// </summary>
        private readonly string m_strResourceName;
        private readonly string m_strResourcePath;
        private readonly bool m_getEntryAssembly;

        /// <summary>
        /// Builds the DescriptionAttribute using a localized resource containing the description name.
        /// </summary>
        /// <param name="resourceName">Name of the property to retrieve</param>
        /// <param name="resourcePath">Name or path of the resource file</param>
        /// <param name="getEntryAssembly">true to get entry assembly, false to get assembly by name</param>
        public LocalizedDescriptionAttribute(string resourceName, string resourcePath, bool getEntryAssembly = false) : base(resourceName)
        {
            // Save for later use
            m_strResourceName = resourceName;
            m_strResourcePath = resourcePath;
            m_getEntryAssembly = getEntryAssembly;
        }

        /// <summary>
        /// Overrides the base method to retrieve the value from a resource file
        /// </summary>
        public override string Description
        {
            get
            {
                // Resolved on every read so the description follows the current thread culture
                // after a language change.
                Assembly ass = Helper.GetAssembly(m_strResourcePath, m_getEntryAssembly);
                ResourceManager rm = new ResourceManager(m_strResourcePath, ass);

                // A missing key yields null, leaving the description empty instead of showing the
                // key.
                return rm.GetString(m_strResourceName);
            }
        }
    }

}
