/*
 * Enumerates the selectable languages; XML serialization writes and reads each one by its XmlEnum
 * name, not its identifier.
 */
using System.Resources;
using System.Xml.Serialization;

namespace BelnoRo.Text
{
   public enum Languages
   {
      [XmlEnum(Name = "English")]
      English,
      [XmlEnum(Name = "Dutch")]
      Nederlands,
      [XmlEnum(Name = "German")]
      Deutsch,
      [XmlEnum(Name = "Chinees")]
      中国版,
      [XmlEnum(Name = "Spanish")]
      Spanish
   }
}
