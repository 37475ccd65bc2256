/*
 * The common contract for register sets, which exposes their nested register sets.
 */
namespace BelnoRo.BMS.PrilaLix.RegisterSets {
    public interface IRegisterSet {
        IRegisterSet[] GetRegisterSets { get; }
    }
}
