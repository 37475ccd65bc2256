namespace BelnoRo.Core.Communication
{
    /// <summary>
    /// Defines methods and properties of a single communication transaction.
    /// </summary>
    public interface ITransaction
    {
        /// <summary>
        /// Gets an auto incremented ID identifying this instance.
        /// </summary>
        int ID { get; }

        /// <summary>
        /// Gets the statistics of this transaction in form of a string.
        /// </summary>
        string StatsString { get; }

        /// <summary>
        /// Gets the last response.
        /// </summary>
        /// <returns>Statistics of last response.</returns>
        object LastResponse { get; }

        /// <summary>
        /// Gets the statistics of the last transaction in string form.
        /// </summary>
        string LastResponseStatsString { get; }

        /// <summary>
        /// Gets whether this transaction is allowed to be logged.
        /// </summary>
        bool AllowedToLog { get; }

        /// <summary>
        /// Gets whether this transaction stated that it should be retried.
        /// </summary>
        bool MustRetry { get; }
    }
}
