/*
 * Static lookup of localized strings from the "BelnoRo.Outputs.CSVGenerator.MultiLang" resources
 * in the executing assembly, keyed by "_" plus a numeric ID. The culture used is the current
 * thread's UI culture, which ml_UseCulture sets.
 */
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Threading;

namespace MultiLang
{
	class LocalizedStrings
	{
		static string RootNamespace = "BelnoRo.Outputs.CSVGenerator";
		static ResourceManager ResMgr;
		public static string[] SupportedCultures = new string[] {"de","nl","en-US","zh-CN"} ;

		static LocalizedStrings()
		{
			if (RootNamespace.Length > 0)
				ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
			else
				ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
		}

		public static void ml_UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}

		public static string ml_string(int	StringID, string Text)
		{
			return ml_resource(StringID);
		}

		public static string ml_resource(int StringID)
		{
			// ID 42 looks up key "_42"; GetString without a culture argument uses the thread's
			// current UI culture.
			return (ResMgr.GetString("_" + StringID.ToString()));
		}
	}
}
