/*
 * Maps a bool to "PASS"/"FAIL" or "ON"/"OFF"; CSV rows use the pass/fail form for test outcomes.
 */
using BelnoRo.Core.Logic;

namespace BelnoRo.Outputs.CSVGenerator
{
    public static class BoolExtensions
    {
        public static string ToPassFail(this bool val)
        {
            return val ? "PASS" : "FAIL";
        }

        public static string ToOnOff(this bool val)
        {
            return val ? "ON" : "OFF";
        }

    }
}
