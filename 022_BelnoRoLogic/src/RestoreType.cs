namespace BelnoRo.Logic
{
    /// <summary>
    /// How a slot or a view is brought back: Cold after an application start, Hot after a device
    /// reconnects within the session; NewAnalysis and Measurement tell a view whether to rebuild
    /// from the results or keep what it shows.
    /// </summary>
    public enum RestoreType
    {
        Cold,
        Hot,
        NewAnalysis,
        Measurement
    }
}
