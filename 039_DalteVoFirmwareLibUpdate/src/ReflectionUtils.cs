/*
 * Finds a register set's registers by scanning its instance fields through reflection rather than
 * a declared list, so any Register-valued field is picked up.
 */
using System.Linq;
using System.Reflection;
using DalteVo.Firmware.LibUpdate.RegisterSets;
using DalteVo.Firmware.LibUpdate.RegisterTypes;

namespace DalteVo.Firmware.LibUpdate
{
    internal static class ReflectionUtils
    {
        /// <summary>
        /// Covers public and non-public instance fields of the runtime type whose current value is
        /// a Register; null fields fail the is test, and private fields declared in base classes
        /// are not returned.
        /// </summary>
        internal static FieldInfo[] GetFields(IRegisterSet regset)
        {
            return regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
                                    .Where(t => t.GetValue(regset) is Register)
                                    .ToArray();
        }

        internal static Register[] GetRegisters(IRegisterSet regset)
        {
            return GetFields(regset).Select(t => t.GetValue(regset) as Register).ToArray();
        }

        /// <summary>
        /// Returns the first non-public instance field holding an ICustomRegisterSet array; First
        /// throws InvalidOperationException when no such field exists.
        /// </summary>
        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
        {
            return regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(t => t.GetValue(regset) is ICustomRegisterSet[]).GetValue(regset) as IRegisterSet[];
        }
    }
}
