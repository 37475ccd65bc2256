using System;
using BelnoRo.Core.Logging;

namespace BelnoRo.Core.Windows
{
    public static class NetworkDetector
    {
        static NetworkDetector()
        {
            RunningAtHome = CheckRunningAtHome();
        }

        public static void EnableForceExternal()
        {
            ForceCustomerExperience = true;
            RunningAtHome = CheckRunningAtHome();
        }

        /// <summary>
        /// As written this always returns true, so IsComputer depends only on the machine name.
        /// </summary>
        private static bool CheckRunningAtHome()
        {
            try {
                return true;
            } catch (Exception ex) {
                Logger.Log(Source.Global, ex, "failed home check");
                return false;
            }
        }

        private static bool ForceCustomerExperience { get; set; }

        public static bool RunningAtHome { get; private set; }

        public static bool IsComputer(string computerName)
        {
            // Case is ignored under the invariant culture, so "lab-pc" matches "LAB-PC".
            bool equal = string.Equals(Environment.MachineName, computerName, StringComparison.InvariantCultureIgnoreCase);
            return RunningAtHome & equal;
        }
    }
}
