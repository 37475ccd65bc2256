/*
 * Converts a register set to and from a tag-wrapped text form, and flattens it into a readable
 * key/value dictionary. Each public entry point first checks whether the set is an
 * IDynamicRegisterSet. Plain sets are handled field by field through reflection. Dynamic sets hand
 * each of their custom register sets to a fresh Exporter, so nesting is handled by recursion. The
 * constructor captures the register fields once and, for dynamic sets, also builds the matching
 * serialize and parse patterns, which all later calls reuse.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using BelnoRo.BMS.EvvaVex.RegisterSets;
using BelnoRo.BMS.EvvaVex.RegisterTypes;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.EvvaVex
{
    /// <summary>
    ///     Im- and Exports collections of register sets to and from strings
    /// </summary>
    public class Exporter
    {
        /// <summary>
        /// Plain sets write one element per register field, named after the field and followed by a
        /// newline; for example, a field Alpha whose register serializes to 12 gives
        /// "&lt;Alpha&gt;12&lt;/Alpha&gt;".
        /// </summary>
        private const string FixedSerializeFormat = "<{0}>{1}</{0}>\n";

        private readonly string _dynamicDeserializerFormat;
        private readonly string _dynamicSerializeFormat;
        /// <summary>
        /// Holds only the fields whose value was a BmsRegister when this Exporter was built, so a
        /// field assigned later is not seen.
        /// </summary>
        private readonly FieldInfo[] _properties;
        private readonly BmsRegister[] _registers;
        private readonly IRegisterSet _registerSet;

        public Exporter(IRegisterSet registerSet)
        {
            if (registerSet == null)
                throw new ArgumentNullException("registerSet");
            _registerSet = registerSet;
            _properties = ReflectionUtils.GetFields(registerSet);
            _registers = ReflectionUtils.GetRegisters(registerSet);
            var drset = registerSet as IDynamicRegisterSet;
            // Plain sets leave both dynamic formats null; only the dynamic paths read them.
            if (drset == null) return;
            // The tag format's {0} becomes a captured index, and the closing tag reuses it through
            // the \1 backreference, so a body ends only at a closing tag with the same index; for
            // a format such as Set{0}, the text <Set3>...</Set3> gives 3 in group 1 and the body
            // in group 2.
            _dynamicDeserializerFormat = "\\<" + drset.DynamicTagFormat.Replace("{0}", "([0-9]+)") + "\\>(.+)\\<\\/" +
                                         drset.DynamicTagFormat.Replace("{0}", "\\1") + "\\>";
            // Passing "{1}" as an argument leaves a placeholder in the result, so Set{0} yields
            // <Set{0}>{1}</Set{0}>, which DynamicSerialize later fills with the set index and
            // body.
            _dynamicSerializeFormat = string.Format("<{0}>{1}</{0}>", drset.DynamicTagFormat, "{1}");
        }

        public string Serialize()
        {
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedSerialize();
            return DynamicSerialize();
        }

        private string FixedSerialize()
        {
            var ret = new StringBuilder();
            for (var i = 0; i < _properties.Length; ++i)
            {
                // An exception thrown while reading or serializing one field drops only that
                // field, and the loop goes on with the rest.
                try
                {
                    var reg = _properties[i].GetValue(_registerSet) as BmsRegister;
                    if (reg == null) continue;
                    // Fields whose names start with an underscore are never written.
                    if (_properties[i].Name[0] == '_') continue;
                    ret.AppendFormat(FixedSerializeFormat, _properties[i].Name, reg.Serialize());
                }
                catch (Exception)
                {
                }
            }

            return ret.ToString();
        }

        private string DynamicSerialize()
        {
            var retval = new StringBuilder();
            var cregsets = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            for (int i = 0; i < cregsets.Length; ++i)
            {
                try
                {
                    // Each custom set is serialized by its own Exporter, so a dynamic child
                    // recurses and a plain child becomes field elements; the result is wrapped in
                    // a tag numbered by the set's position.
                    retval.AppendFormat(_dynamicSerializeFormat, i, Serialize(cregsets[i]));
                }
                catch (Exception)
                {
                }
            }

            return retval.ToString();
        }

        public bool Deserialize(string value)
        {
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedDeserialize(value);
            return DynamicDeserialize(value);
        }

        private bool FixedDeserialize(string value)
        {
            var doc = new XmlDocument();
            // The fragment has no single root, so it is wrapped in one before parsing; malformed
            // text makes LoadXml throw, and otherwise the method returns true.
            doc.LoadXml("<root>" + value + "</root>");
            foreach (XmlElement node in doc["root"])
            {
                var node1 = node;
                // First throws when no register field carries the element's name, so an unknown
                // tag aborts the rest of the load.
                BmsRegister reg =
                    _properties.First(fi => fi.Name == node1.Name).GetValue(_registerSet) as BmsRegister;
                if (reg == null) continue;
                // A nested register set needs its inner markup to parse its own child elements,
                // while a plain register takes only the element's text.
                if (reg is IRegisterSet)
                    reg.Deserialize(node.InnerXml);
                else
                    reg.Deserialize(node.InnerText);
            }

            return true;
        }

        private bool DynamicDeserialize(string value)
        {
            // Each indexed tag holds one custom set, restored in the order the sets were saved.
            var cregsets = ReflectionUtils.GetCustomRegisterSets(_registerSet);
            var bodies = GetDynamicRegisterSets(value);
            // Extra bodies or extra custom sets are ignored, because pairing stops at the shorter
            // of the two.
            for (int i = 0; i < cregsets.Length && i < bodies.Length; ++i)
                DeSerialize(cregsets[i], bodies[i]);

            return true;
        }

        private string[] GetDynamicRegisterSets(string xml)
        {
            // Singleline lets a body span the newlines that FixedSerialize places after each
            // element.
            var regex = Regex.Matches(xml, _dynamicDeserializerFormat, RegexOptions.Singleline);
            return regex.Cast<Match>().Select(m => m.Groups[2].Value).ToArray();
        }

        public bool AddToDictionary(ref Dictionary<string, ValidatableValue> ret, Settings settings, ReadMode displayMode)
        {
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedAddToDictionary(ref ret, settings, displayMode);
            return DynamicFixedAddToDictionary(ref ret, settings, displayMode);
        }

        private bool FixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, Settings settings, ReadMode displayMode)
        {
            foreach (var prop in _properties.Where(fi => fi.Name[0] != '_'))
            {
                var reg = prop.GetValue(_registerSet) as BmsRegister;

                var attr = prop.GetCustomAttributes(typeof(PrintSettingsPropertyAttribute), true)
                    .FirstOrDefault() as PrintSettingsPropertyAttribute;
                
                // An entry is added when displayMode is set and the register's ReadMode contains
                // every one of its flags, or when the field's PrintSettingsPropertyAttribute asks
                // for it.
                if ((displayMode != ReadMode.None && (reg.ReadMode & displayMode) == displayMode) ||
                    (attr != null && attr.MustPrint(prop, settings)))
                {
                    reg.MakeReadable(out var key, out var val);
                    // Dictionary.Add throws on a key that is already present, so readable keys
                    // must be unique across the whole tree, including nested sets that write into
                    // this same dictionary.
                    ret.Add(key, new ValidatableValue(val));
                }

                // Nested sets are walked whether or not their own entry was added.
                if (reg is IRegisterSet)
                    new Exporter(reg as IRegisterSet).AddToDictionary(ref ret, settings, displayMode);
            }

            return true;
        }

        private bool DynamicFixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, Settings settings, ReadMode displayMode)
        {
            foreach (var exp in ReflectionUtils.GetCustomRegisterSets(_registerSet)
                .Select(t => new Exporter(t)))
                exp.AddToDictionary(ref ret, settings, displayMode);

            return true;
        }

        /// <summary>
        /// Serializes any set through a throwaway Exporter; DynamicSerialize uses it to recurse
        /// into each custom set.
        /// </summary>
        internal static string Serialize(IRegisterSet regset)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");
            var exp = new Exporter(regset);
            return exp.Serialize();
        }

        internal static void DeSerialize(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");
            if (xml == null)
                throw new ArgumentNullException("xml");
            var exp = new Exporter(regset);
            exp.Deserialize(xml);
        }

        internal static string[] GetDynamicRegisterSets(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");
            if (xml == null)
                throw new ArgumentNullException("xml");
            var exp = new Exporter(regset);
            return exp.GetDynamicRegisterSets(xml);
        }
    }
}
