/*
 * Looks up localized strings by numeric ID in an embedded resource set named MultiLang, using the
 * current thread's UI culture.
 */
using System.Globalization;
using System.Threading;
using System.Reflection;
using System.Resources;

// multi-language support

internal class Localizer
{
	static string RootNamespace = "BelnoRo.Measurements.SingleWarrantyEvaluation";
	static ResourceManager ResMgr;

	#region the list of cultures that are supported by default
	// you may remove any of these
	public static string[] SupportedCultures =
	{
		"de" /* German */,
		"nl" /* Dutch */,
		"en-US" /* USA */,
		"zh-CN" /* Chinese (PRC) */,
	};
	#endregion

	// initialization
	static Localizer()
	{
		// A non-empty root namespace is prefixed to the base name, which gives
		// "BelnoRo.Measurements.SingleWarrantyEvaluation.MultiLang" here.
		if (RootNamespace.Length > 0)
			ResMgr = new ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly()); // from namespace
		else
			ResMgr = new ResourceManager("MultiLang", Assembly.GetExecutingAssembly()); // root
	}

	public static void ml_UseCulture(CultureInfo ci)
	{
		// This affects only the calling thread, whose UI culture GetString uses by default.
		Thread.CurrentThread.CurrentUICulture = ci;
	}

	/// <summary>
	/// The Text argument is not read, and only the ID selects the string.
	/// </summary>
	public static string ml_string(int StringID, string Text)
	{
		return ml_resource(StringID);
	}

	public static string ml_resource(int StringID)
	{
		// The resource key is an underscore followed by the ID, so ID 12 looks up "_12".
		return ResMgr.GetString("_" + StringID.ToString());
	}
}
