namespace BelnoRo.Core.LowLevelInterface
{
	/// <summary>
	/// An interface to handle data received from the tester port. Handled at a 1 Hz rate.
	/// </summary>
	public interface ITesterDataHandler
	{
        /// <summary>
        /// called when data is received from low level tester interface
        /// </summary>
        /// <param name="data">The data received</param>
		void DataReceived(TesterData data);

        /// <summary>
        /// Called to stop the analyzer platform
        /// </summary>
		bool MustStop { get; }
	}
}
