/*
 * Marks a field whose printing is switched by a bool property on a settings object.
 */
using System;
using System.Linq;
using System.Reflection;

namespace BelnoRo.Core.GUI
{
  [AttributeUsage(AttributeTargets.Field)]
  public class PrintSettingsPropertyAttribute : Attribute
  {
    public string PropertyName { get; set; }

    public bool MustPrint(FieldInfo info, object settings)
    {
      // The property looked up is PropertyName, or "Print" plus the field name when that is null.
      // For example, field Voltage checks PrintVoltage. A missing property means false, and the
      // property must hold a bool.
      var propInfo = settings.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(
        p => p.Name == (PropertyName ?? "Print" + info.Name)
      );

      return propInfo != null && (bool)propInfo.GetValue(settings, null);
    }
  }
}
