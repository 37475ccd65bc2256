/*
 * Looks up localized strings from a resource set in the executing assembly, keyed by a numeric ID.
 * The thread's UI culture, which ml_UseCulture sets, picks the language.
 */
using System.Resources;
using System.Reflection;
using System.Globalization;
using System.Threading;
using BelnoRo.Core;

namespace BelnoRo.Measurements.SingleUsabilityLoad
{
	internal class MultiLang
	{
		private static string RootNamespace = "BelnoRo.Measurements.SingleDynamicLoad";
		private static ResourceManager ResMgr;
		public static string[] SupportedCultures = new string[] {"de","nl","en-US","zh-CN"};

		static MultiLang()
		{
			// With an empty root namespace the resource base name is just "MultiLang"; otherwise
			// the namespace is prefixed.
			if (RootNamespace.Length > 0)                  // Root namespace empty?
                ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
            else
                ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
		}
		
		public static void ml_UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}
		
		public static string ml_string(int StringID, string Text)
		{
			return ml_resource(StringID);
		}

		public static string ml_resource(int StringID)
		{
		// IDs become resource keys with a leading underscore, so ID 12 looks up "_12".
		return ResMgr.GetString("_" + StringID.ToString());
		}
	}
}
