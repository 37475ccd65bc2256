/*
 * Locates, through reflection, the register fields of a register set and the array of custom
 * register sets it holds.
 */
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using System;
using System.Linq;
using System.Reflection;

namespace BelnoRo.BMS.EvvaVex
{
	static class ReflectionUtils
	{
		internal static FieldInfo[] GetFields(IRegisterSet regset)
		{
			// Fields are kept only when their current value is a BmsRegister, so null fields drop
			// out.
			return regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance
												| BindingFlags.Public)
				.Where(t => t.GetValue(regset) is BmsRegister)
				.ToArray();
		}

		internal static BmsRegister[] GetRegisters(IRegisterSet regset)
		{
			return GetFields(regset).Select(t => t.GetValue(regset) as BmsRegister)
				.ToArray();
		}

		public static IRegisterSet[] GetCustomRegisterSets(IRegisterSet regset)
		{
			try
			{
				// Uses the first non-public field that holds an ICustomRegisterSet[]; when there
				// is none, First throws and an empty array is returned.
				return
					regset.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).First(
						t => t.GetValue(regset) is ICustomRegisterSet[]).GetValue(regset) as IRegisterSet[];
			}
			catch (Exception)
			{
				return new IRegisterSet[0];
			}
		}
	}
}
