namespace BelnoRo.CableUnlocker.BatteryInterfaces
{
    /// <summary>
    /// The answer of the cable's battery interface to a logic state change or tick.
    /// </summary>
    public enum ChangeResponse
    {
        /// <summary>
        /// Nothing went wrong and nothing is left to send, so the caller goes on.
        /// </summary>
        NoError = 0,

        /// <summary>
        /// The same answer as NoError: the battery interface lets the caller advance.
        /// </summary>
        Advance = NoError,

        /// <summary>
        /// A command was sent; the callback reports its result.
        /// </summary>
        CommStarted,

        /// <summary>
        /// The cable was busy; the caller tries again later.
        /// </summary>
        Prospone,

        /// <summary>
        /// The command could not be sent.
        /// </summary>
        Error
    }
}
