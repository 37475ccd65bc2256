using System;
using System.Xml.Serialization;

namespace BelnoRo.Logic
{
    /// <summary>
    /// One key and its value of a PersistentVariable store, as the XML serializer writes it.
    /// </summary>
    [Serializable]
    public class PersistentModuleVariable
    {
        public PersistentModuleVariable()
        {
        }

        public PersistentModuleVariable(string key, string value)
        {
            Key = key;
            Value = value;
        }

        [XmlAttribute("key")]
        public string Key { get; set; }

        [XmlText]
        public string Value { get; set; }
    }
}
