namespace BelnoRo.Logic
{
    /// <summary>
    /// What clears the results: their construction, a new analysis, the next cycle of the same
    /// analysis, or a restore that keeps the stored points.
    /// </summary>
    public enum ResetEvent
    {
        InitialState,
        NewAnalysis,
        NextCycle,
        Recovery
    }
}
