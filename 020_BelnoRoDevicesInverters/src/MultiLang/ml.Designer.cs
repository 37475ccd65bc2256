namespace MultiLang
{

	using RM = System.Resources.ResourceManager;
	using Info = System.Globalization.CultureInfo;
	using Sys = System.Threading.Thread;
	using Assy = System.Reflection.Assembly;

	internal class ml
	{
		static private RM ResMgr;
		static private string RootNamespace;
		
		public static string[] SupportedCultures = new string[] { "en-US" };
		
		static ml()
		{
			RootNamespace = "BelnoRo.Devices.Inverters";
			if (RootNamespace.Length > 0)
			{
				ResMgr = new RM(RootNamespace + ".MultiLang", Assy.GetExecutingAssembly());
			}
			else
			{
				ResMgr = new RM("MultiLang", Assy.GetExecutingAssembly());
			}
		}

		// MultiLangInspector
		public static void ml_UseCulture(Info ci)
		{
			Sys.CurrentThread.CurrentUICulture = ci;
		}
		public static string ml_string(int StringID, string Text)
		{
			return ml_resource(StringID);
		}

		
		public static string ml_resource(int StringID)
		{
			return ResMgr.GetString("_" + StringID.ToString());
		}
	}
}
