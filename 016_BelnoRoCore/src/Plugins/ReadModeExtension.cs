namespace BelnoRo.Core.Plugins
{
    /// <summary>
    /// Flag tests of a display mode: ReqBATID narrows the output to the identification values, All
    /// with no request bit asks for every value.
    /// </summary>
    public static class ReadModeExtension
    {
        private const ReadMode Requests = ReadMode.ReqTRACKING | ReadMode.ReqBATID | ReadMode.ReqComplete;

        public static bool BatteryIdentification(this ReadMode mode) => (mode & ReadMode.ReqBATID) != 0;

        public static bool All(this ReadMode mode) => (mode & ReadMode.All) != 0 && (mode & Requests) == 0;
    }
}
