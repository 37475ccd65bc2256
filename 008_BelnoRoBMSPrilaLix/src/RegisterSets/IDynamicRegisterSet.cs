/*
 * A register set that exposes child sets kept in a storage array sized by a count.
 */
using BelnoRo.Core.Devices.Channels.BMS;

namespace BelnoRo.BMS.PrilaLix.RegisterSets {
    public interface IDynamicRegisterSet : IRegisterSet {
        string DynamicTagFormat { get; }
        void CreateStorageArray(int count);
        IRegisterSet[] DynamicRegisterSets { get; }
    }
}
