namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Time-stamped sample tagged with its DataSource.
    /// </summary>
    public interface ITimeData : IPoolable
    {
        /// <summary>
        /// Milliseconds; can be set so samples can be placed on a common time base.
        /// </summary>
        ulong TimeMS { get; set; }

        /// <summary>
        /// Describes where the data is coming from.
        /// </summary>
        DataSource Source { get; }
    }
}
