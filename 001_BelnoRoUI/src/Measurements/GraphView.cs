namespace BelnoRo.UI.Measurements
{
    /// <summary>
    /// Represents the current state of the battery graph
    /// </summary>
    public enum GraphView
    {
        /// <summary>
        /// DischargeOverTime is the first member and therefore the default view.
        /// </summary>
        DischargeOverTime,

        DischargeOverCapacity,

        ChargeOverTime,
    }
}
