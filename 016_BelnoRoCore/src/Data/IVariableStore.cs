namespace BelnoRo.Core.Data
{
    /// <summary>
    /// String key/value store. GetValue throws for an unknown key, while TryGetValue returns false.
    /// </summary>
    public interface IVariableStore
    {
        /// <summary>
        /// Returns whether given VariableKey Exists.
        /// </summary>
        /// <param name="key">Key of which we'd like to know whether it exists.</param>
        /// <returns>True if the given key is valid, false if not.</returns>
        bool KeyExists(string key);

        /// <summary>
        /// Directly returns a single value describing the given key.
        /// </summary>
        /// <param name="key">Key for value.</param>
        /// <exception cref="VariableException">If key doesn't exist.</exception>
        string GetValue(string key);

        /// <summary>
        /// Tries to retrieve a value by key, returns null if not successful.
        /// </summary>
        /// <param name="key">Key for value.</param>
        /// <param name="value">Contains null if unsuccessful, value otherwise.</param>
        bool TryGetValue(string key, out string value);

        /// <summary>
        /// Updates or adds the specified key to the backup list of Variables in the background.
        /// </summary>
        bool SetValue(string key, string value);

        /// <summary>
        /// Removes the specified key from the backup list of Variables in the background.
        /// </summary>
        bool RemoveKey(string key);
    }
}
