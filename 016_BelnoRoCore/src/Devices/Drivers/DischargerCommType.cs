/*
 * Distinguishes discharger communication types: response or asynchronous status.
 */
namespace BelnoRo.Core.Devices.Drivers
{
    public enum DischargerCommType
    {
        Response,
        AsyncStatus,
    }
}
