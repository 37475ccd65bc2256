using System.Linq;
using System.Reflection;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterSets;
using BelnoRo.BMS.FirmwareUpdateLibrary.RegisterTypes;

namespace BelnoRo.BMS.FirmwareUpdateLibrary
{
    /// <summary>
    /// Utilities to assist with complicated reflection-based
    /// lookup and/or export.
    /// </summary>
    static class ReflectionUtils
    {
        /// <summary>
        /// Gets all fields of a given regsiter set.
        /// </summary>
        /// <param name="regset">The register set.</param>
        /// <returns>The fields of the regset.</returns>
        internal static FieldInfo[] GetFields(IRegisterSet regset)
        {
            // GetValue is called per field, so each matching field is read from the instance at
            // call time; the order follows reflection order, which is not guaranteed.
            return regset.GetType()
                .GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                .Where(t => t.GetValue(regset) is SbsRegister)
                .ToArray();
        }
        /// <summary>
        /// Resolves all [SbsRegister] fields on the provided
        /// regset instance from the type.
        /// </summary>
        /// <param name="regset">The regset.</param>
        /// <returns>The found registers.</returns>
        internal static SbsRegister[] GetRegisters(IRegisterSet regset)
        {
            // Field values are read a second time here, so a field changed between the two reads
            // can yield null.
            return GetFields(regset)
                .Select (t => t.GetValue(regset) as SbsRegister)
                .ToArray();
        }

        /// <summary>
        /// Gets the custom register sets found on a regset instance.
        /// </summary>
        /// <param name="regset">The regset.</param>
        /// <returns>The custom regsets.</returns>
        /// <remarks>
        /// You can only have one register set provider in use per
        /// parsing of regsets.
        /// </remarks>
        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
        {
            // Only non-public fields are searched and First throws if none holds an
            // ICustomRegisterSet[]; the "as" cast yields null if the array is not assignable to
            // IRegisterSet[].
            return regset.GetType()
                .GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                .First(t => t.GetValue(regset) is ICustomRegisterSet[])
                .GetValue (regset)
                as IRegisterSet[];
        }
    }
}
