namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// Numbers are explicit: Error is -1, Unknown is 0 and Demo is 999, so V5 can be added without
    /// clashing.
    /// </summary>
    public enum DischargerVersion
    {
        /// <summary>
        /// No discharger attached (its supply rail is missing).
        /// </summary>
        None = -2,

        /// <summary>
        /// Failed to detect version.
        /// </summary>
        Error = -1,

        /// <summary>
        /// Unidentified version.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// First version with HW version 3.2.
        /// </summary>
        V1 = 1,

        /// <summary>
        /// Third hardware revision, version 3.6+.
        /// </summary>
        V2 = 2,

        /// <summary>
        /// Version 3.7+.
        /// </summary>
        V3 = 3,

        /// <summary>
        /// Version 3.8.
        /// </summary>
        V4 = 4,

        /// <summary>
        /// A discharger detected by its 3 V supply rail.
        /// </summary>
        Discharger = 100,

        /// <summary>
        /// A discharger detected by its 5 V supply rail.
        /// </summary>
        SuperDischarger = 101,

        /// <summary>
        /// Depicts a demo device.
        /// </summary>
        Demo = 999
    }
}
