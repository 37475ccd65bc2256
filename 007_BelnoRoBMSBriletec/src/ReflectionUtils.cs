/*
 * Uses reflection over instance fields to find the register objects a register set holds, and the
 * nested custom register sets a dynamic set holds, so RegisterWalker can read them one by one.
 */
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.BMS.Briletec.RegisterTypes;
using System;
using System.Linq;

namespace BelnoRo.BMS.Briletec
{
    internal static class ReflectionUtils
    {
        /// <summary>
        /// Filters on each field's current value, not its declared type, so fields that hold null
        /// or a non-register object are dropped.
        /// </summary>
        internal static System.Reflection.FieldInfo[] GetFields(IRegisterSet regset)
        {
            return regset
                .GetType()
                .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic)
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
        /// Takes the first non-public instance field whose value is an ICustomRegisterSet array;
        /// when no field matches, First throws and an empty array is returned instead.
        /// </summary>
        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
        {
            try
            {
                return regset.GetType()
                    .GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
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
