using System.IO;
using System.Reflection;

namespace BelnoRo.Text.Localization
{
    /// <summary>
    /// Contains Reflection Helper methods
    /// </summary>
    static class Helper
    {
        /// <summary>
        /// Get Assembly from file name
        /// </summary>
        /// <param name="path">Assembly name or path</param>
        /// <param name="getEntryAssembly">true to get EntryAssembly, false to get by filename</param>
        /// <returns></returns>
        public static Assembly GetAssembly(string path, bool getEntryAssembly)
        {
            // Only the file name without extension is kept, so "Lib.dll" and a full path both
            // resolve to the assembly name "Lib".
            string assemblyName = Path.GetFileNameWithoutExtension(path);
            // When getEntryAssembly is true the path is ignored entirely and the entry assembly is
            // used.
            return getEntryAssembly ? Assembly.GetEntryAssembly() : Assembly.Load(assemblyName);
        }
    }
}
