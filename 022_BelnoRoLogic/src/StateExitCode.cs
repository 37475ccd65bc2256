namespace BelnoRo.Logic
{
    /// <summary>
    /// Why an analysis ended; stored with the results and sent with the statistics as a number.
    /// </summary>
    public enum StateExitCode
    {
        OK,
        UserInterrupted,
        UserInterruptedAfterDischarge,
        ApplicationClose,
        OutOfMemory
    }
}
