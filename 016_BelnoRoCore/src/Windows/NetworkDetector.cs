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
        /// True unless the customer view is forced; no network test is made, so without the force
        /// IsComputer depends only on the machine name.
        /// </summary>
        private static bool CheckRunningAtHome()
        {
            try {
                return !ForceCustomerExperience;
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
