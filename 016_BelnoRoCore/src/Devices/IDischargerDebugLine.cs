/*
 * Discharger response holding one debug text line and its validity.
 */
#region + Imports +


#endregion

namespace BelnoRo.Core.Devices
{
    public interface IDischargerDebugLine : IDischargerResponse
    {
        string Message { get; }
        bool Valid { get; }
    }
}
