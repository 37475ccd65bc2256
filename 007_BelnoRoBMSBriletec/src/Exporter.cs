/*
 * Converts a register set to and from tagged text and flattens it into a readable name/value
 * dictionary. Fixed sets are handled by reflection over the set's fields: each register field
 * whose name does not start with '_' is written as <FieldName>content</FieldName> and read back by
 * matching tag names to fields. Dynamic sets (IDynamicRegisterSet) instead hold nested register
 * sets, each written under a numbered tag built from DynamicTagFormat and handled by its own
 * Exporter. Registers that are themselves register sets are recursed into when the dictionary is
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BelnoRo.BMS.Briletec.RegisterSets;
using BelnoRo.BMS.Briletec.RegisterTypes;
using BelnoRo.Core.Plugins;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace BelnoRo.BMS.Briletec
{
    internal class Exporter
    {
        /// <summary>
        /// {0} is the tag name and {1} the content, one line per register; e.g. a field named Temp
        /// with content 12 gives "&lt;Temp&gt;12&lt;/Temp&gt;" and a newline.
        /// </summary>
        private const string FixedSerializeFormat = "<{0}>{1}</{0}>\n";

        private readonly string _dynamicDeserializerFormat;
        private readonly string _dynamicSerializeFormat;
        /// <summary>
        /// The set's fields as returned by ReflectionUtils; names starting with '_' are left out of
        /// the output.
        /// </summary>
        private readonly FieldInfo[] _properties;

        private readonly IRegisterSet _registerSet;
        private readonly BmsRegister[] _registers;

        public Exporter(IRegisterSet registerSet)
        {
            if (registerSet == null)
                throw new ArgumentNullException(nameof(registerSet));

            _registerSet = registerSet;
            _properties = ReflectionUtils.GetFields(registerSet);
            _registers = ReflectionUtils.GetRegisters(registerSet);
            var dynset = registerSet as IDynamicRegisterSet;
            if (dynset == null)
                return;
            // Builds a regex from DynamicTagFormat: {0} in the opening tag becomes a digit group
            // (group 1), the closing tag must repeat that number through the \1 backreference, and
            // group 2 captures the content. E.g. format "Set{0}" gives
            // \<Set([0-9]+)\>(.+)\<\/Set\1\>, which matches "<Set2>x</Set2>" with group 1 "2".
            _dynamicDeserializerFormat = @"\<" + dynset.DynamicTagFormat.Replace("{0}", "([0-9]+)") + @"\>(.+)\<\/" + dynset.DynamicTagFormat.Replace("{0}", @"\1") + @"\>";
            // Used with String.Format, where {0} is the index and {1} the nested content, e.g.
            // "<Set2>...</Set2>", with no newline.
            _dynamicSerializeFormat = "<" + dynset.DynamicTagFormat + ">{1}</" + dynset.DynamicTagFormat + ">";
        }

        public string Serialize()
        {
            // The layout is chosen by the interface the set implements, not by its contents.
            if (_registerSet is IDynamicRegisterSet)
                return DynamicSerialize();
            return FixedSerialize();
        }

        private string FixedSerialize()
        {
            var buffy = new StringBuilder();
            foreach (var prop in _properties)
            {
                try
                {
                    // Fields that are null or not a BmsRegister are skipped, and an exception
                    // while reading or serializing one field skips only that field.
                    var reg = (prop.GetValue(_registerSet) as BmsRegister);
                    if (reg != null && prop.Name[0] != '_')
                        buffy.AppendFormat(FixedSerializeFormat, prop.Name, reg.Serialize());
                }
                catch (Exception)
                {
                    continue;
                }
            }

            return buffy.ToString();
        }

        private string DynamicSerialize()
        {
            var buffy = new StringBuilder();
            var dynregs = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            for (var i = 0; i < dynregs.Length; i++)
            {
                try
                {
                    // Each nested set is serialized by a new Exporter, so nesting recurses; a
                    // failing set is skipped, but its index is still used up, so later sets keep
                    // their numbers.
                    buffy.AppendFormat(_dynamicSerializeFormat, i, Serialize(dynregs[i]));
                }
                catch (Exception)
                {
                    // skip
                }
            }
            return buffy.ToString();
        }

        public bool Deserialize(string value)
        {
            if (_registerSet is IDynamicRegisterSet)
                return DynamicDeserialize(value);
            return FixedDeserialize(value);
        }

        private bool FixedDeserialize(string value)
        {

            var xdoc = new XmlDocument();
            // Wrapped in a root element because the text is a sequence of sibling elements;
            // LoadXml throws XmlException on malformed text, and the exception reaches the caller.
            xdoc.LoadXml("<root>" + value + "</root>");
            var xmlEl = xdoc["root"];
            foreach (XmlElement el in xmlEl)
            {
                // First throws InvalidOperationException when a tag names no field, which stops
                // the whole load.
                var reg = _properties.First(fi => fi.Name == el.Name).GetValue(_registerSet) as BmsRegister;
                // only handle real elements.
                if (reg == null)
                    continue;
                // check if it is a XML element. If try XML deserialize, other wise asume it is serialized string.
                if (reg is IRegisterSet)
                    reg.Deserialize(el.InnerXml);
                else
                    reg.Deserialize(el.InnerText);
            }

            return true;
        }

        private bool DynamicDeserialize(string value)
        {

            var xdoc = new XmlDocument();
            // Same root wrapping as the fixed layout; malformed text throws XmlException.
            xdoc.LoadXml("<root>" + value + "</root>");
            var xmlEl = xdoc["root"];
            var dynregs = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            foreach (XmlElement el in xmlEl)
            {
                // Each tag carries the index of its dynamic set; the content goes to that set.
                var match = Regex.Match(el.OuterXml, "^" + _dynamicDeserializerFormat + "$", RegexOptions.Singleline);
                if (!match.Success)
                    continue;
                var index = int.Parse(match.Groups[1].Value);
                // An index at or past the number of nested sets is ignored, and a digit string too
                // large for int makes int.Parse throw.
                if (index < dynregs.Length)
                    DeSerialize(dynregs[index], match.Groups[2].Value);
            }

            return true;
        }

        private string[] GetDynamicRegisterSets(string xml)
        {
            // Unlike DynamicDeserialize this is unanchored, so it matches anywhere in the text and
            // returns each match's content in order.
            var matches = Regex.Matches(xml, _dynamicDeserializerFormat, RegexOptions.Singleline).Cast<Match>();
            return matches.Select(m => m.Groups[2].Value).ToArray();
        }

        public bool AddToDictionary(ref Dictionary<string, ValidatableValue> ret, Briletec_Settings settings, ReadMode displayMode)
        {
            if (_registerSet is IDynamicRegisterSet)
                return DynamicFixedAddToDictionary(ref ret, settings, displayMode);
            return FixedAddToDictionary(ref ret, settings, displayMode);
        }

        private bool FixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, Briletec_Settings settings, ReadMode displayMode)
        {
            // Fields whose names start with '_' are excluded both from the listing and from
            // recursion.
            foreach (var prop in _properties.Where(fi => fi.Name[0] != '_'))
            {
                var bmsReg = prop.GetValue(_registerSet) as BmsRegister;
                var setting = prop.GetCustomAttributes(typeof (PrintSettingsPropertyAttribute), true).FirstOrDefault() as PrintSettingsPropertyAttribute;
                // A register is listed when its ReadMode flags contain every flag of displayMode
                // (and displayMode is not None), or when its field's attribute says the settings
                // ask for it; e.g. a register with BatteryIdentification|Tracking is listed for a
                // Tracking display, but for None only through the attribute.
                if ((displayMode != ReadMode.None && (bmsReg.ReadMode & displayMode) == displayMode) ||
                    (setting != null && setting.MustPrint(prop, settings)))
                {
                    string name;
                    string value;
                    bmsReg.MakeReadable(out name, out value);
                    // Dictionary.Add throws ArgumentException if two registers produce the same
                    // readable name, including names from nested sets.
                    ret.Add(name, new ValidatableValue(value));
                }

                // Nested sets are recursed whether or not the register itself was listed, and
                // their entries go into the same dictionary.
                if (bmsReg is IRegisterSet)
                {
                    var exporter = new Exporter(bmsReg as IRegisterSet);
                    exporter.AddToDictionary(ref ret, settings, displayMode);
                }
            }

            return true;
        }

        private bool DynamicFixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, Briletec_Settings settings, ReadMode displayMode)
        {
            // Each nested set of a dynamic set is flattened by its own Exporter into the shared
            // dictionary.
            foreach (var exporter in ReflectionUtils.GetCustomRegisterSets(_registerSet).Select(t => new Exporter(t)))
            {
                exporter.AddToDictionary(ref ret, settings, displayMode);
            }
            return true;
        }

        /// <summary>
        /// The static helpers create a one-off Exporter for each call.
        /// </summary>
        internal static string Serialize(IRegisterSet regset)
        {
            if (regset == null)
                throw new ArgumentNullException(nameof(regset));
            var exporter = new Exporter(regset);
            return exporter.Serialize();
        }

        internal static void DeSerialize(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException(nameof(regset));
            if (xml == null)
                throw new ArgumentNullException(nameof(xml));
            var exporter = new Exporter(regset);
            exporter.Deserialize(xml);
        }

        internal static string[] GetDynamicRegisterSets(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException(nameof(regset));
            if (xml == null)
                throw new ArgumentNullException(nameof(xml));

            var exporter = new Exporter(regset);
            return exporter.GetDynamicRegisterSets(xml);
        }
    }
}
