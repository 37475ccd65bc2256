/*
 * Reflection helpers that Exporter uses to find the register fields and the custom register set
 * array inside a register set.
 */
namespace BelnoRo.BMS.Torlerio
{
    using System;
    using System.Linq;
    using System.Reflection;
    using BmsRegisters;
    using RegisterSets;

    internal static class ReflectionUtils
    {
        /// <summary>
        /// Returns public and non-public instance fields whose current value is a BmsRegister;
        /// fields holding null are skipped.
        /// </summary>
        internal static FieldInfo[] GetFields(IRegisterSet regset)
        {
            return
                regset
                    .GetType()
                    .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(t => t.GetValue(regset) is BmsRegister)
                    .ToArray();
        }

        internal static BmsRegister[] GetRegisters(IRegisterSet regset)
        {
            return GetFields(regset)
                .Select(t => t.GetValue(regset) as BmsRegister)
                .ToArray();
        }

        /// <summary>
        /// Takes the first non-public instance field that holds an ICustomRegisterSet array. If
        /// there is none, First throws and an empty array is returned, so callers loop zero times.
        /// </summary>
        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
        {
            try
            {
                return regset.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                    .First(t => t.GetValue(regset) is ICustomRegisterSet[])
                    .GetValue(regset) as IRegisterSet[];
            }
            catch (Exception)
            {
                return new IRegisterSet[0];
            }
        }
    }
}
