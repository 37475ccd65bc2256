using System;
using System.Linq;
using System.Reflection;
using BelnoRo.BMS.PrilaLix.BmsRegisters;
using BelnoRo.BMS.PrilaLix.RegisterSets;

namespace BelnoRo.BMS.PrilaLix
{
	static class ReflectionUtils
	{
		/// <summary>
		/// The fields of a register set that hold a BmsRegister at this moment.
		/// </summary>
		internal static FieldInfo[] GetFields(IRegisterSet regset)
		{
			return regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public)
				.Where(t => t.GetValue(regset) is BmsRegister)
				.ToArray();
		}

		internal static BmsRegister[] GetRegisters(IRegisterSet regset)
		{
			return GetFields(regset).Select(t => t.GetValue(regset) as BmsRegister).ToArray();
		}

		/// <summary>
		/// The nested sets held in the first non-public ICustomRegisterSet array field; none when
		/// the set has no such field.
		/// </summary>
		internal static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
		{
			return regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
				.Select(t => t.GetValue(regset))
				.OfType<ICustomRegisterSet[]>()
				.FirstOrDefault() ?? new IRegisterSet[0];
		}
	}
}
