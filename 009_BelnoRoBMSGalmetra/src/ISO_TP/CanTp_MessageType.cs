namespace BelnoRo.BMS.Galmetra.ISO_TP
{
    /// <summary>
    /// The type of a CAN transport protocol message
    /// </summary>
    internal enum CanTp_MessageType : int
    {
        /// <summary>
        /// A message that fits in a single frame
        /// </summary>
        SingleFrame = 0,
        /// <summary>
        /// A message spread over several frames
        /// </summary>
        MultiFrame = 1,
    }
}
