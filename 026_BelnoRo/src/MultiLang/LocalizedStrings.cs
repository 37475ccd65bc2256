/*
 * Looks up translated strings by numeric ID in a resource set embedded in the executing assembly,
 * chosen by the current thread's UI culture.
 */
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Threading;
namespace MultiLang
{
	/// <summary>
	/// MultiLang support for C#
	/// </summary>
	internal class LocalizedStrings
	{
		private static string RootNamespace;
		private static ResourceManager ResMgr;

        public static string[] SupportedCultures = { "de", "nl", "en-US", "zh-CN" };

		static LocalizedStrings()
		{
			RootNamespace = "BelnoRo.Measurements.ConstantVoltageMeasurement";
			// RootNamespace is a non-empty constant, so the resource base name always gets the
			// ".MultiLang" suffix.
			if (RootNamespace.Length > 0)
				ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
			else
				ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly());
		}

		public static void ml_UseCulture(CultureInfo ci)
		{
			Thread.CurrentThread.CurrentUICulture = ci;
		}

		/// <summary>
		/// The Text argument is ignored; only the ID selects the string.
		/// </summary>
		public static string ml_string(int StringID, string Text)
		{
			return ml_resource(StringID);
		}

		public static string ml_resource(int StringID)
		{
			// Keys are an underscore followed by the ID, e.g. 42 becomes "_42".
			return ResMgr.GetString("_" + StringID.ToString());
		}
	}
}
