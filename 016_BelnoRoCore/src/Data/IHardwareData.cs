namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Depics data about the discharger.
    /// </summary>
    public interface IHardwareData
    {
        /// <summary>
        /// High voltage of the internal dac.
        /// </summary>
        double DischargerHighV { get; }

        /// <summary>
        /// Low voltage of the internal dac.
        /// </summary>
        double DischargerLowV { get; }
    }
}
