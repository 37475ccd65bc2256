using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using BelnoRo.BMS.FENRETO.RegisterSets;
using BelnoRo.BMS.FENRETO.RegisterTypes;
using BelnoRo.BMS.FENRETO.Settings;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.FENRETO
{
	/// <summary>
	/// This class exports a register set to xml format. Each register has a own deserializer /
	/// serializer implemented. Most registers are just using the default (read a word and
	/// print it) but some need further managment.
	/// </summary>
    public class Exporter
    {
        #region Attributes

        private const string FixedSerializeFormat = "<{0}>{1}</{0}>\n";

        private readonly string _dynamicDeserializerFormat;
        private readonly string _dynamicSerializeFormat;

        private readonly FieldInfo[] _properties;
        private readonly BmsRegister[] _registers;
        private readonly IRegisterSet _registerSet;

        #endregion

        #region Constructor

        /// <summary>
        /// Initialize this exporter for the given register set
        /// </summary>
        /// <param name="registerSet">register set instance</param>
        public Exporter(IRegisterSet registerSet)
        {
            // Every field and register list below is read from this instance, so a null set can't
            // be exported at all.
            if (registerSet == null)
                throw new ArgumentNullException("registerSet");

            _registerSet = registerSet;
            _properties = ReflectionUtils.GetFields(registerSet);
            _registers = ReflectionUtils.GetRegisters(registerSet);

            // Only dynamic sets need the tag formats; for fixed sets both format fields stay null.
            IDynamicRegisterSet drs = registerSet as IDynamicRegisterSet;

            if (drs == null)
                return;

            // Builds a regex from the tag format: the "{0}" in the opening tag captures the index
            // as group 1, the content is group 2, and "\1" makes the closing tag repeat the same
            // index. For example, "Set{0}" becomes \<Set([0-9]+)\>(.+)\<\/Set\1\>. The "(?s)"
            // option lets "." match newlines, so a block's content may span several lines.
            _dynamicDeserializerFormat = @"(?s)\<" +
                drs.DynamicTagFormat.Replace(@"{0}", @"([0-9]+)") +
                    @"\>(.+)\<\/" +
                drs.DynamicTagFormat.Replace(@"{0}", @"\1") +
                    @"\>";

            // The tag format's "{0}" survives this call, so the result takes two arguments later:
            // the index and the content. For example, "Set{0}" gives "<Set{0}>{1}</Set{0}>", which
            // becomes "<Set3>...</Set3>" for the set at index 3.
            _dynamicSerializeFormat = string.Format(
                "<{0}>{1}</{0}>",
                drs.DynamicTagFormat,
                "{1}");
        }

        #endregion

        #region Serialize

        /// <summary>
        /// Return the current register set as xml formatted string
        /// </summary>
        /// <returns>xml</returns>
        public string Serialize()
        {
            // The choice between the fixed and dynamic layouts depends only on whether the set
            // implements IDynamicRegisterSet.
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedSerialize();
            return DynamicSerialize();
        }

        /// <summary>
        /// Return the current register set as xml formatted string
        /// </summary>
        /// <returns>xml</returns>
        private string FixedSerialize()
        {
            StringBuilder ret =
                new StringBuilder();

            foreach (FieldInfo fi in _properties)
            {
                // A register that fails to serialize is left out of the output, and the remaining
                // registers are still written.
                try
                {
                    BmsRegister reg = fi.GetValue(_registerSet) as BmsRegister;

                    // Fields whose names start with '_' are never written, and fields that are not
                    // registers are skipped.
                    if (reg == null || fi.Name[0] == '_')
                        continue;

                    // Each register becomes one line with the field name as its tag, so field
                    // names must be valid XML element names.
                    ret.AppendFormat(FixedSerializeFormat, fi.Name, reg.Serialize());
                }
                catch (Exception)
                {
                }
            }

            return ret.ToString();
        }

        /// <summary>
        /// Return the current register set as xml formatted string
        /// </summary>
        /// <returns>xml</returns>
        private string DynamicSerialize()
        {
            StringBuilder ret =
                new StringBuilder();

            // Sub-sets are written in the order they are returned, and their position becomes the
            // index in the tag.
            IRegisterSet[] regs =
                ReflectionUtils.GetCustomRegisterSets(_registerSet);

            for (int i = 0; i < regs.Length; i++)
            {
                try
                {
                    // Each sub-set is serialized by its own exporter, so a nested dynamic set is
                    // wrapped again in its own tags.
                    ret.AppendFormat(_dynamicSerializeFormat, i, Serialize(regs[i]));
                }
                catch(Exception)
                {
                }
            }

            return ret.ToString();
        }

        #endregion

        #region DeSerializer

        /// <summary>
        /// Read an xml formatted string and assign all values to the register set
        /// </summary>
        /// <param name="value">xml formatted string</param>
        public bool Deserialize(string value)
        {
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedDeserialize(value);
            return DynamicDeserialize(value);
        }

        /// <summary>
        /// Read an xml formatted string and assign all values to the register set
        /// </summary>
        /// <param name="value">xml formatted string</param>
        private bool FixedDeserialize(string value)
        {
            XmlDocument xml = new XmlDocument();
            // The input is a sequence of sibling elements rather than a document, so it is wrapped
            // in a single root element before parsing. Malformed XML throws here.
            xml.LoadXml("<root>" + value + "</root>");

            XmlElement root = xml["root"];
            foreach (XmlElement entry in root)
            {
                // Tags are matched to fields by name, and a tag with no matching field throws.
                BmsRegister reg =
                    _properties
                        .First(fi => fi.Name == entry.Name)
                        .GetValue(_registerSet) as BmsRegister;
                
                if (reg == null)
                    continue;

                // A nested register set receives its inner markup so that it can parse its own
                // child tags, while a plain register receives only the text.
                if (reg is IRegisterSet)
                    reg.Deserialize(entry.InnerXml);
                else
                    reg.Deserialize(entry.InnerText);
            }

            // This returns true whenever parsing finishes without an exception.
            return true;
        }

        /// <summary>
        /// Read an xml formatted string and assign all values to the register set
        /// </summary>
        /// <param name="value">xml formatted string</param>
        private bool DynamicDeserialize(string value)
        {
            IRegisterSet[] regs =
                ReflectionUtils.GetCustomRegisterSets(_registerSet);
            string[] sets = GetDynamicRegisterSets(value);

            for (int i = 0; i < sets.Length && i < regs.Length; i++)
                DeSerialize(regs[i], sets[i]);

            return true;
        }

        #endregion

        #region Deserializer

        /// <summary>
        /// Read an xml formatted string and find dynamic register sets. A dynamic
        /// register set is a sequence which need multiple register sets to fill in
        /// all their members
        /// </summary>
        /// <param name="xml">xml formatted string</param>
        /// <returns>array of register sets</returns>
        private string[] GetDynamicRegisterSets(string xml)
        {
            // Group 2 is the content of one indexed block, so the result holds one string per
            // sub-set, in document order.
            MatchCollection col = Regex.Matches(xml, _dynamicDeserializerFormat);

            return
                col
                    .Cast<Match>()
                    .Select(m => m.Groups[2].Value)
                    .ToArray();
        }

        #endregion

        #region AddToDictionary

        /// <summary>
        /// Process the register set and filter it for all supported print settings.
        /// To do that we are making use of the funky PrintSettingsPropertyAttribute
        /// </summary>
        /// <param name="ret">dictionary [key;value] for valiation</param>
        /// <param name="settings">BIC settings</param>
        /// <param name="displayMode">current ReadMode for this method call</param>
        /// <returns>true when form is valid, otherwise false</returns>
        public bool AddToDictionary(
            ref Dictionary<string, ValidatableValue> ret,
                Settings.Settings settings,
                    ReadMode displayMode
        )
        {
            if (!(_registerSet is IDynamicRegisterSet))
                return FixedAddToDictionary(ref ret, settings, displayMode);
            return DynamicFixedAddToDictionary(ref ret, settings, displayMode);
        }

        /// <summary>
        /// Process the register set and filter it for all supported print settings.
        /// To do that we are making use of the funky PrintSettingsPropertyAttribute
        /// </summary>
        /// <param name="ret">dictionary [key;value] for valiation</param>
        /// <param name="settings">BIC settings</param>
        /// <param name="displayMode">current ReadMode for this method call</param>
        /// <returns>true when form is valid, otherwise false</returns>
        private bool FixedAddToDictionary(
            ref Dictionary<string, ValidatableValue> ret,
                Settings.Settings settings,
                    ReadMode displayMode
        )
        {
            foreach (FieldInfo fi in
                _properties.Where(fi => fi.Name[0] != '_'))
            {
                BmsRegister reg = fi.GetValue(_registerSet) as BmsRegister;
                if (reg == null)
                    continue;

                PrintSettingsPropertyAttribute ca =
                    fi.GetCustomAttributes(
                        typeof(PrintSettingsPropertyAttribute),
                        true)
                        .FirstOrDefault()
                        as PrintSettingsPropertyAttribute;

                // With a nonzero displayMode, a register qualifies only when all of that mode's
                // flags are set in its ReadMode. With displayMode 0, only the print attribute and
                // the settings decide.
                if ((displayMode != 0 &&
                    
                    (reg.ReadMode & displayMode) == displayMode) ||
                    
                (ca != null &&
                    
                ca.MustPrint(fi, settings)))
                {
                    string k, v;
                    reg.MakeReadable(out k, out v);

                    // Add throws on a duplicate key, so two registers must never produce the same
                    // readable key.
                    ret.Add(k, new ValidatableValue(v));
                }

                // Nested register sets are searched whether or not the set itself was added.
                if (reg is IRegisterSet)
                {
                    Exporter rs = new Exporter((reg as IRegisterSet));
                    rs.AddToDictionary(ref ret, settings, displayMode);
                }
            }

            return true;
        }

        /// <summary>
        /// Process the register set and filter it for all supported print settings.
        /// To do that we are making use of the funky PrintSettingsPropertyAttribute
        /// </summary>
        /// <param name="ret">dictionary [key;value] for valiation</param>
        /// <param name="settings">BIC settings</param>
        /// <param name="displayMode">current ReadMode for this method call</param>
        /// <returns>true when form is valid, otherwise false</returns>
        private bool DynamicFixedAddToDictionary(
            ref Dictionary<string, ValidatableValue> ret,
                Settings.Settings settings,
                    ReadMode displayMode
        )
        {
            IRegisterSet[] rss =
                ReflectionUtils.GetCustomRegisterSets(_registerSet);

            // Each sub-set is handled by its own exporter, and all of them add entries to the same
            // dictionary, so their readable keys must be distinct.
            IEnumerable<Exporter> exps =
                rss.Select(t => new Exporter(t));

            foreach(Exporter exp in exps)
                exp.AddToDictionary(ref ret, settings, displayMode);

            return true;
        }

        #endregion

        #region static helpers

        /// <summary>
        /// Serialize the given register set by an temporary instance of this class
        /// </summary>
        /// <param name="regset">register set</param>
        /// <returns>xml formatted string</returns>
        internal static string Serialize(IRegisterSet regset)
        {
            // The static helpers build a temporary exporter for each call, so the reflection scan
            // is repeated every time.
            if (regset == null)
                throw new ArgumentNullException("regset");

            Exporter exp = new Exporter(regset);
            return exp.Serialize();
        }

        /// <summary>
        /// Deserialize the given register set by an temporary instance of this class
        /// </summary>
        /// <param name="regset">register set</param>
        /// <param name="xml">xml formatted string</param>
        internal static void DeSerialize(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");

            if (xml == null)
                throw new ArgumentNullException("xml");

            Exporter exp = new Exporter(regset);
            exp.Deserialize(xml);
        }

        /// <summary>
        /// Check for multiple register sets inside the given xml formatted string
        /// </summary>
        /// <param name="regset">register set</param>
        /// <param name="xml">xml formatted string</param>
        internal static string[] GetDynamicRegisterSets(IRegisterSet regset, string xml)
        {
            if (regset == null)
                throw new ArgumentNullException("regset");

            if (xml == null)
                throw new ArgumentNullException("xml");

            Exporter exp = new Exporter(regset);
            return exp.GetDynamicRegisterSets(xml);
        }

        #endregion
    }
}
