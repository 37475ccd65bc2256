/*
 * Converts a register set to and from an XML-like text fragment, and flattens it into a name/value
 * dictionary for display. Each public entry point checks whether the set is an
 * IDynamicRegisterSet. Fixed sets are handled field by field: reflection finds the BmsRegister
 * fields, and each one is tagged with its field name. Dynamic sets are handled as an ordered array
 * of custom register sets, each wrapped in an indexed tag and processed by a fresh Exporter.
 * Nested register sets recurse the same way.
 */
namespace BelnoRo.BMS.Torlerio
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Xml;
    using BmsRegisters;
    using Core.GUI;
    using Core.Plugins;
    using RegisterSets;

    /// <summary>
    /// XML export helper.
    /// </summary>
    public class Exporter
    {
        /// <summary>
        /// Element name, then the register text; the trailing newline puts each fixed register on
        /// its own line.
        /// </summary>
        private const string FixedSerializeFormat = "<{0}>{1}</{0}>\n";
        private readonly string _dynamicDeserializerFormat;
        private readonly string _dynamicSerializeFormat;
        /// <summary>
        /// The register-holding fields are captured once, at construction. Later calls read the
        /// current values through these fields, but a field that was null at construction is never
        /// included.
        /// </summary>
        private readonly FieldInfo[] _properties;
        private readonly BmsRegister[] _registers;
        private readonly IRegisterSet _registerSet;

        /// <summary>
        /// Initializes a new instance of the <see cref="Exporter"/> class.
        /// </summary>
        /// <param name="registerSet">The register set.</param>
        /// <exception cref="System.ArgumentNullException">registerSet</exception>
        public Exporter(IRegisterSet registerSet)
        {
            if (registerSet == null)
                throw new ArgumentNullException("registerSet");
            _registerSet = registerSet;

            _properties = ReflectionUtils.GetFields(registerSet);
            _registers = ReflectionUtils.GetRegisters(registerSet);

            // Fixed sets stop here and leave both format strings null; those strings are read only
            // on the dynamic paths.
            var set = registerSet as IDynamicRegisterSet;
            if (set == null) return;

            // Builds a regex that captures the index and the body. The closing tag reuses the
            // index through the \1 back-reference, so the opening and closing tags must agree. For
            // a tag format of Set{0}, the pattern is \<Set([0-9]+)\>(.+)\<\/Set\1\>.
            _dynamicDeserializerFormat =
                @"\<" +
                set.DynamicTagFormat
                    .Replace("{0}", "([0-9]+)") + @"\>(.+)\<\/" +
                set.DynamicTagFormat.Replace("{0}", @"\1") + @"\>";
            // Keeps {0} from the tag format and inserts {1} as the body slot. With Set{0}, the
            // result is <Set{0}>{1}</Set{0}>, ready to take an index and the nested XML.
            _dynamicSerializeFormat = string.Format("<{0}>{1}</{0}>",
                set.DynamicTagFormat,"{1}");
        }

        /// <summary>
        /// Serializes this instance.
        /// </summary>
        /// <returns>System.String.</returns>
        public string Serialize()
        {
            if (!(_registerSet is IDynamicRegisterSet))
            {
                return FixedSerialize();
            }
            return DynamicSerialize();
        }

        private string FixedSerialize()
        {
            var sb = new StringBuilder();
            foreach (var fieldInfo in _properties)
            {
                try
                {
                    var reg =
                        fieldInfo.GetValue(_registerSet) as BmsRegister;
                    var name = fieldInfo.Name;
                    // Fields whose names start with an underscore are never written. An exception
                    // while reading or serializing one field skips just that field.
                    if (reg != null && name[0] != '_')
                    {
                        sb.AppendFormat(FixedSerializeFormat, name, reg.Serialize());
                    }
                }
                catch (Exception)
                {
                }
            }

            return sb.ToString();
        }

        private string DynamicSerialize()
        {
            var sb = new StringBuilder();
            var sets = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            for (var i = 0; i < sets.Length; i++)
            {
                var regset = sets[i];
                try
                {
                    // The tag carries the set's position in the array, but deserialization
                    // restores the sets by match order, not by this number.
                    var index = i;
                    sb.AppendFormat(_dynamicSerializeFormat, index, Serialize(regset));
                }
                catch (Exception)
                {
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Deserializes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <returns>Always <c>true</c>.</returns>
        public bool Deserialize(string value)
        {
            if (!(_registerSet is IDynamicRegisterSet))
            {
                return FixedDeserialize(value);
            }
            return DynamicDeserialize(value);
        }
        
        private bool FixedDeserialize(string value)
        {
            var xmlDoc = new XmlDocument();
            // Wrapping the input in a root element lets a fragment with many top-level tags load
            // as one document.
            xmlDoc.LoadXml("<root>" + value + "</root>");
            var xroot = xmlDoc["root"];

            foreach (XmlElement node in xroot)
            {
                // Matches the element name against the field names that FixedSerialize wrote;
                // First throws if a tag has no matching field.
                var prop = _properties.First(fi => fi.Name == node.Name);
                var obj = prop.GetValue(_registerSet) as BmsRegister;
                if (obj == null) continue; // continue when null
                if (obj is IRegisterSet) // When the register is an IRegisterSet, deserialize the InnerXML
                {
                    obj.Deserialize(node.InnerXml);
                }
                else // else use the InnerText
                {
                    obj.Deserialize(node.InnerText);
                }
            }
            return true;
        }

        private bool DynamicDeserialize(string value)
        {
            // Each indexed tag holds one custom set, restored in the order the sets were saved.
            var sets = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            var xmls = GetDynamicRegisterSets(value);
            // Stops at the shorter of the two lists, so extra tags or extra sets are ignored.
            for (var i = 0; i < sets.Length && i < xmls.Length; i++)
            {
                DeSerialize(sets[i], xmls[i]);
            }
            return true;
        }

        /// <summary>
        /// Singleline lets . span newlines, so multi-line nested bodies are captured; group 1, the
        /// index, is not used.
        /// </summary>
        private string[] GetDynamicRegisterSets(string xml)
        {
            return Regex.Matches(xml, _dynamicDeserializerFormat, RegexOptions.Singleline) // Use regex matches with the dynamic deserialization
                .Cast<Match>().Select(m => m.Groups[2].Value) // Get the group containing the inner resulting xml values
                .ToArray(); // Fetch all user registerset results
        }

        /// <summary>
        /// Adds to dictionary.
        /// </summary>
        /// <param name="ret">The ret.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="displayMode">The display mode.</param>
        /// <returns>
        ///   Always <c>true</c>.
        /// </returns>
        public bool AddToDictionary(ref Dictionary<string, ValidatableValue> ret,
            TorlerioBmsSettings settings, ReadMode displayMode)
        {
            if (!(_registerSet is IDynamicRegisterSet))
            {
                return FixedAddToDictionary(ref ret, settings, displayMode);
            }
            return DynamicFixedAddToDictionary(ref ret, settings, displayMode);
        }

        private bool FixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret,
            TorlerioBmsSettings settings, ReadMode displayMode)
        {
            // Underscore fields are left out here, just as in FixedSerialize.
            var properties = _properties.Where(fi => fi.Name[0] != '_');
            foreach (var fieldInfo in properties)
            {
                var reg =
                    fieldInfo.GetValue(_registerSet) as BmsRegister;
                var settingsPropertyAttribute =
                    fieldInfo.GetCustomAttributes(typeof (PrintSettingsPropertyAttribute), true).FirstOrDefault() as
                        PrintSettingsPropertyAttribute;
                // A register prints when displayMode is non-default and all of its flags are set
                // in the register's ReadMode, or when its PrintSettingsProperty attribute says to
                // print. For example, with displayMode A|B and ReadMode A, A & (A|B) gives A, not
                // A|B, so only the attribute can print it.
                if ((displayMode != default(ReadMode) && ((reg.ReadMode & displayMode) == displayMode)) ||
                    (settingsPropertyAttribute != null && settingsPropertyAttribute.MustPrint(fieldInfo, settings)
                    ))
                {
                    string name, val;
                    reg.MakeReadable(out name, out val);
                    // Dictionary.Add throws on a name that is already present, including names
                    // added by nested exporters that share ret.
                    ret.Add(name, new ValidatableValue(val));
                }

                var subset = reg as IRegisterSet;

                // Nested sets are walked whether or not the parent register itself was printed.
                if (subset != null)
                {
                    var exporter = new Exporter(subset);
                    exporter.AddToDictionary(ref ret, settings, displayMode);
                }
            }
            return true;
        }

        private bool DynamicFixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret,
            TorlerioBmsSettings settings, ReadMode displayMode)
        {
            var items = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            // Each custom set gets its own Exporter, which chooses the fixed or dynamic path for
            // that set.
            var exporters = items.Select(t => new Exporter(t));

            foreach (var exporter in exporters)
            {
                exporter.AddToDictionary(ref ret, settings, displayMode);
            }
            return true;
        }

        /// <summary>
        /// Serializes a nested set with a throwaway Exporter; DynamicSerialize calls this for each
        /// custom set.
        /// </summary>
        internal static string Serialize(IRegisterSet regset)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");

            var item = new Exporter(regset);

            return item.Serialize();
        }

        /// <summary>
        /// Restores one set from its XML with a throwaway Exporter, as DynamicDeserialize does for
        /// each matched tag.
        /// </summary>
        internal static void DeSerialize(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");
            if (xml == null)
                throw new ArgumentNullException("xml");

            var item = new Exporter(regset);

            item.Deserialize(xml);
        }

        internal static string[] GetDynamicRegisterSets(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");

            if (xml == null)
                throw new ArgumentNullException("xml");
            var item = new Exporter(regset);

            return item.GetDynamicRegisterSets(xml);
        }
    }
}
