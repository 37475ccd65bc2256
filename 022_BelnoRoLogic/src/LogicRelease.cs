/*
 * Builds version strings for display from the WinForms product version, and because ReleaseType is
 * fixed to Stable, Release and CompleteVersion always show that name.
 */
using System;
using System.Windows.Forms;
using BelnoRo.Core;
using BelnoRo.Logic.Preferences;

namespace BelnoRo.Logic
{
    public static class LogicRelease
    {
        public static Version ApplicationVersion => new Version(Application.ProductVersion);

        public static string Version => ApplicationVersion.ToString(WebServiceVariables.IsStable ? 2 : 3);
        public static string Build => ApplicationVersion.ToString();
        public static ReleaseType ReleaseType => ReleaseType.Stable;
        public static string Release => ReleaseType.ToString();

        public static string CompleteVersion => Utils.Format("v{0} ({1})", Version, Release);
    }
}
