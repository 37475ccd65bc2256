namespace BelnoRo.Logic
{
    /// <summary>
    /// Why an analysis ended; stored by name with the slot's results and sent with the statistics.
    /// The slot logs the reason of a user's stop and of a fault; the names its callers stop with
    /// are those same values.
    /// </summary>
    public enum StateExitCode
    {
        OK,
        UserInterrupted,
        UserInterruptedAfterDischarge,
        ApplicationClose,
        OutOfMemory,

        /// <summary>The user stopped the measurement.</summary>
        UserStopped = UserInterrupted,
        /// <summary>The user chose to run the test again after an error.</summary>
        UserRequested = UserInterrupted,
        /// <summary>The user closed the quick test's result.</summary>
        UserCancelled = UserInterrupted,
        /// <summary>The program ran out of memory and stopped every measurement.</summary>
        Failed = OutOfMemory
    }
}
