/*
 * Marks settings fields whose printing depends on a boolean Settings property, named by
 * PropertyName or else "Print" plus the field name, so field Voltage checks PrintVoltage.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BelnoRo.BMS.EvvaVex
{
	[AttributeUsage(AttributeTargets.Field)]
	public class PrintSettingsPropertyAttribute : Attribute
	{
		public string PropertyName { get; set; }
		
		public bool MustPrint(FieldInfo info, Settings settings)
		{
			// Use override name or usual name
			var property = settings.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).FirstOrDefault(p => p.Name == (PropertyName ?? "Print" + info.Name));
			// A missing property means the field is not printed.
			return property != null && (bool)property.GetValue(settings);
		}
	}
}
