namespace BelnoRo.Core
{
    /// <summary>
    /// Stores settings as XML strings keyed by the caller's GUID string.
    /// </summary>
    public interface ISettingsHandler
    {
        /// <summary>
        /// Gets a setting XML as string for the calling GUID.
        /// </summary>
        /// <param name="guid">Guid.</param>
        /// <exception cref="SettingsNotFoundException">One or more settings couldn't be found.</exception>
        /// <returns>XML string starting with header.</returns>
        string GetSettingsForGUID(string guid);

        /// <summary>
        /// Stores the caller's settings by providing their Guid.
        /// </summary>
        void SetSettingsForGUID(string guid, string xml);
    }
}
