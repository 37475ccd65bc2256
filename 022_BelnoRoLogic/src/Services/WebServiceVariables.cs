using System;
using System.Security.Cryptography;
using System.Text;

namespace BelnoRo.Logic
{
    /// <summary>
    /// Values the statistics upload and the version text take from this installation.
    /// </summary>
    public static class WebServiceVariables
    {
        public static bool IsStable => LogicRelease.ReleaseType == ReleaseType.Stable;

        /// <summary>
        /// Tells uploads of one machine apart without naming it: a SHA-256 of the machine name.
        /// </summary>
        public static string SystemHash
        {
            get
            {
                using (var sha = SHA256.Create())
                    return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName))).Replace("-", "");
            }
        }
    }
}
