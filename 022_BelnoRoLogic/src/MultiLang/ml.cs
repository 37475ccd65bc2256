/*
 * Resolves localized strings by numeric ID from an embedded resource set, using one static
 * ResourceManager built in the static constructor and the current thread's UI culture.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;
using System.Threading;

namespace MultiLang
{
    internal class ml
    {
        // Private variables, easier to change these here than search the whole project
        static string RootNamespace;
        static ResourceManager ResMgr;
        public static string[] SupportedCultures;

        static ml()
        {
            RootNamespace = "BelnoRo.Logic";
            SupportedCultures = new string[] { "en-US" };

            if (RootNamespace.Length > 0)
            {
                // The base name must match the embedded resource name, here
                // "BelnoRo.Logic.MultiLang".
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            }
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Only the calling thread changes, so later lookups on other threads keep their own
        /// culture.
        /// </summary>
        public static void ml_UseCulture(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        public static string ml_string(int StringID, String Text)
        {
            return ml_resource(StringID);
        }

        public static string ml_resource(int StringID)
        {
            // Key is underscore plus the ID, e.g. 42 gives "_42"; GetString returns null when no
            // such resource exists.
            return ResMgr.GetString("_" + StringID.ToString());
        }
    }
}
