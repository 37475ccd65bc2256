namespace BelnoRo.Core.Devices
{
    /// <summary>
    /// A reply of the discharger (status, version, hardware information, bootloader or debug line).
    /// </summary>
    public interface IDischargerResponse
    {
    }
}
