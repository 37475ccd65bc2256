/*
 * Marks a register field whose printing is controlled by a boolean settings property. MustPrint
 * looks up a public instance property named PropertyName or, when that is unset, "Print" plus the
 * field name; a missing property means false.
 */
using System;
using System.Linq;

namespace BelnoRo.BMS.Briletec
{
    [AttributeUsage(AttributeTargets.Field)]
    public class PrintSettingsPropertyAttribute : Attribute
    {
        public string PropertyName { get; set; }

        public bool MustPrint(System.Reflection.FieldInfo info, Briletec_Settings settings)
        {
            var prop = settings.GetType()
                               .GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)
                               .FirstOrDefault(p => p.Name == (PropertyName ?? "Print" + info.Name));
            return prop != null && (bool) prop.GetValue(settings, null);
        }
    }
}
