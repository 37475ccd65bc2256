namespace BelnoRo.Core.Data
{
    /// <summary>
    /// Invalid is 0, so a default value means invalid.
    /// </summary>
    public enum CalibrationVersion
    {
        /// <summary>
        /// Invalid version.
        /// </summary>
        Invalid,

        /// <summary>
        /// The version numbers follow Invalid, so V1 is 1.
        /// </summary>
        V1,
        V2,
        V3
    }
}
