namespace BelnoRo.Core.Devices.Channels
{
    /// <summary>
    /// Describes the state of the voltage leveling sequence.
    /// </summary>
    public enum VoltageLeveling
    {
        /// <summary>
        /// The voltage leveling sequence has been started.
        /// </summary>
        Started,
        /// <summary>
        /// The voltage leveling sequence has been finished successfully.
        /// </summary>
        Successful,
        /// <summary>
        /// The voltage leveling sequence has been finished with voltage level failures.
        /// </summary>
        Failed
    }
}
