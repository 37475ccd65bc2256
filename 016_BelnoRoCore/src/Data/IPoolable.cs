/*
 * Objects handed out from a pool and marked by Take and Release.
 */
using BelnoRo.Core.Devices.Channels;

namespace BelnoRo.Core.Data
{
    public interface IPoolable
    {
        void Take();
        void Release(); 
    }
}
