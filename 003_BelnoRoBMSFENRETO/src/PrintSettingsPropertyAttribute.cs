/*
 * Links a field to a public property on Settings that decides whether the field is printed. By
 * default a field named Voltage maps to the property PrintVoltage.
 */
using System;
using System.Linq;
using System.Reflection;
using BelnoRo.BMS.FENRETO.Settings;

namespace BelnoRo.BMS.FENRETO
{
  [AttributeUsage(AttributeTargets.Field)]
  public class PrintSettingsPropertyAttribute : Attribute
  {
    public string PropertyName { get; set; }

    public bool MustPrint(FieldInfo info, Settings.Settings settings)
    {
      PropertyInfo setting = settings.GetType()
        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
        .FirstOrDefault<PropertyInfo>(p => p.Name == (this.PropertyName ?? "Print" + info.Name));

      // If no matching property exists, the result is false; a property that is not a bool makes
      // the cast throw.
      return setting != null && (bool)setting.GetValue(settings, null);
    }
  }
}
