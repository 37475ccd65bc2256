using System;
using System.Reflection;
using System.Resources;
using System.ComponentModel;

namespace BelnoRo.Text.Localization
{
    /// <summary>
    /// Category attribute that supports localization. To use it you must
    /// specify the assembly, the resource name and the resource name or index
    /// in the resource to supply the Category's name
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        /// <summary>
        /// The key is stored but the lookup uses the value handed in by CategoryAttribute instead;
        /// both hold the same key.
        /// </summary>
        readonly string m_strResourceName;
        readonly string m_strResourcePath;
        readonly bool m_getEntryAssembly;

        /// <summary>
        /// Builds the CategoryAttribute using a localized resource containing the category name.
        /// </summary>
        /// <param name="resourceName">Name of the property to retrieve</param>
        /// <param name="resourcePath">Name or path of the resource file</param>
        /// <param name="getEntryAssembly">true to get entry assembly, false to get assembly by name</param>
        public LocalizedCategoryAttribute(string resourceName, string resourcePath, bool getEntryAssembly = false) : base(resourceName)
        {
            // Save for later use
            m_strResourceName = resourceName;
            m_strResourcePath = resourcePath;
            m_getEntryAssembly = getEntryAssembly;
        }

        /// <summary>
        /// Overrides the base method to retrieve the value from a resource file
        /// </summary>
        /// <param name="value">Current property value</param>
        /// <returns>Localized value</returns>
        protected override string GetLocalizedString(string value)
        {
            // The assembly and ResourceManager are rebuilt on every lookup, so the text always
            // follows the calling thread's current UI culture.
            Assembly ass = Helper.GetAssembly(m_strResourcePath, m_getEntryAssembly);
            // The resource path doubles as the base name of the resource set, so it must be the
            // full embedded name, e.g. ResourceStrings.ResourcePath.
            ResourceManager rm = new ResourceManager(m_strResourcePath, ass);

            // The argument is the category string passed to the base constructor, which is the
            // resource key; a missing key gives null.
            return (rm.GetString(value));
        }
    }
}
