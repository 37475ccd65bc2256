using BelnoRo.Core.Devices.Channels.BMS;
using System;

namespace BelnoRo.BMS.Briletec.RegisterSets
{
  /// <summary>
  /// A register set that needs an extra readout step once the normal register pass has finished.
  /// </summary>
  internal interface ICustomRegisterSet : IRegisterSet
  {
    /// <summary>
    /// Called after all BMS registers has been read.
    /// </summary>
    /// <param name="channel"></param>
    /// <param name="ready"></param>
    /// <returns>True if custom readout is preparing.</returns>
    bool PrepareRegisterSetReadout(IBMSChannel channel, EventHandler<BmsRegisterReadArgs> ready);
  }
}
