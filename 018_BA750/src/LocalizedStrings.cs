/// <summary>
/// Fetches localized strings from the executing assembly's embedded "MultiLang" resources, which
/// the static constructor loads once; lookups follow the calling thread's UI culture, which
/// ml_UseCulture sets.
/// </summary>
class LocalizedStrings
{

    static string RootNamespace;
    static System.Resources.ResourceManager ResMgr;

    static public string[] SupportedCultures = new string[] { "en-US" };

    static LocalizedStrings()
    {
        RootNamespace = "BelnoRo.Devices.BA750";
        if (RootNamespace.Length > 0)
        {
            ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
        }
        else
        {
            ResMgr = new System.Resources.ResourceManager("MultiLang", System.Reflection.Assembly.GetExecutingAssembly());
        }
    }
    
    public static void ml_UseCulture(System.Globalization.CultureInfo ci)
    {
        System.Threading.Thread.CurrentThread.CurrentUICulture = ci;
    }

    public static string ml_string(int StringID, string Text )
    {
        // The Text argument is ignored, so the result comes only from the resource lookup.
        return ml_resource(StringID);
    }

    public static string ml_resource(int StringID)
    {
        // ID 42 becomes key "_42".
        return ResMgr.GetString("_" + StringID.ToString());
    }
}
