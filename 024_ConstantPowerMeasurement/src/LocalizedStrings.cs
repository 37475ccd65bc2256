using System;
using System.Globalization;
using System.Resources;
using System.Reflection;
using System.Threading;

/// <summary>
/// This class provides the functionality for multi language support
/// </summary>
class LocalizedStrings
{
    static System.String RootNamespace;
    static System.Resources.ResourceManager ResMgr;
    /// <summary>
    /// List of supported cultures
    /// </summary>
    public static string[] SupportedCultures;

    /// <summary>
    /// The resource base name must match the embedded resource name, here the namespace plus
    /// ".MultiLang".
    /// </summary>
    static LocalizedStrings()
    {
        RootNamespace = "BelnoRo.Measurements.ConstantPowerMeasurement";
        SupportedCultures = new string[] {"de","nl","en-US","zh-CN"};

        if (RootNamespace.Length > 0)
        {
            ResMgr = new System.Resources.ResourceManager(RootNamespace + ".MultiLang", Assembly.GetExecutingAssembly());
        }
        else
        {
            ResMgr = new System.Resources.ResourceManager("MultiLang", Assembly.GetExecutingAssembly());

        }
    }


    /// <summary>
    /// Changes the currently used language
    /// </summary>
    public static void ml_UseCulture(CultureInfo ci)
    {
        // Only the UI culture of the calling thread changes, so other threads keep their language.
        Thread.CurrentThread.CurrentUICulture = ci;
    }

    /// <summary>
    /// Returns a string in the language according to the current culture
    /// </summary>
    /// <param name="StringID">The id of the string</param>
    public static string ml_string(int StringID, string Text)
    {
       return ml_resource(StringID);
    }

    /// <summary>
    /// Called internally!
    /// Returns a string in the language according to the current culture
    /// </summary>
    /// <param name="StringID">The id of the string</param>
    public static string ml_resource(int StringID)
    {
        // Resource keys are the id with a leading underscore, e.g. id 12 looks up "_12". A missing
        // key gives null.
        return ResMgr.GetString("_" + StringID.ToString());
    }




}
