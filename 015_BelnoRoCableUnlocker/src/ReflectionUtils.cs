using System;
using System.Linq;
using System.Reflection;
using BelnoRo.Core;
using BelnoRo.Core.Devices.Channels.BMS;
using BelnoRo.CableUnlocker;
using BelnoRo.CableUnlocker.RegisterSets;
using BelnoRo.CableUnlocker.RegisterTypes;

namespace BelnoRo.CableUnlocker
{
    internal static class ReflectionUtils {
        internal static FieldInfo[] GetFields(IRegisterSet regset, Type type = null) => (type ?? regset.GetType())
                                                                                      .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                                                                                      .Where(t => t.GetValue(regset) is BmsRegister)
                                                                                      .ToArray();
        
        internal static BmsRegister[] GetRegisters(IRegisterSet regset, Type type = null) => GetFields(regset, type)
                                                                                            .Select(t => t.GetValue(regset) as BmsRegister)
                                                                                            .ToArray();

        public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset, Type type = null) => (type ?? regset.GetType())
                                                                                                   .GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                                                                                                   .First(t => t.GetValue(regset) is ICustomRegisterSet[])
                                                                                                   .GetValue(regset) as IRegisterSet[];
    }
}
