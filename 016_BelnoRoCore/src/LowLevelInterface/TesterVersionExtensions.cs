/*
 * Maps tester versions to display names, filters out versions that do not count as valid and
 * compares a version with a raw number.
 */
namespace BelnoRo.Core.LowLevelInterface
{
    public static class TesterVersionExtensions
    {
        public static string ToName(this TesterVersion version)
        {
            switch (version)
            {
                case TesterVersion.Unknown:
                    return "Unknown";

                case TesterVersion.Tester500RevA:
                    return "BATester RevA";

                case TesterVersion.Tester750RevA:
                    return "BATester RevB";

                case TesterVersion.Tester750RevC1:
                    return "BATester RevC";

                case TesterVersion.Tester750RevC2:
                    return "BATester RevC2";

                // Values with no named case, including casts of unnamed numbers, also show as
                // Unknown.
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Zero and Tester750RevC1 fail; any other value passes, even one outside the named
        /// members.
        /// </summary>
        public static bool IsValid(this TesterVersion version)
            => version != 0 && version != TesterVersion.Tester750RevC1;

        /// <summary>
        /// Both sides are narrowed to int before comparing, so only the low 32 bits of the
        /// challenge count.
        /// </summary>
        public static bool IsSame(this TesterVersion version, long challenge) =>
            (int) version == (int) challenge;
    }
}
