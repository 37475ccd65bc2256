/*
 * Converts a register set to and from flat XML-like text, and flattens it into a display
 * dictionary, by reading its fields through reflection. Every public entry point branches on
 * whether the set is an IDynamicRegisterSet. A fixed set maps each field to one element named
 * after that field. A dynamic set is split into indexed child sets, each handled by a fresh
 * Exporter through the static helpers, so nesting recurses. Per-instance state is read once in the
 * constructor and not changed afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

using BelnoRo.BMS.PrilaLix.BmsRegisters;
using BelnoRo.BMS.PrilaLix.RegisterSets;
using BelnoRo.Core.GUI;
using BelnoRo.Core.Plugins;

namespace BelnoRo.BMS.PrilaLix
{
	public class Exporter
	{
		private const string FixedSerializeFormat = "<{0}>{1}</{0}>\n";
		
		/// <summary>
		/// Regex that matches one indexed dynamic block: group 1 is the index and group 2 the body.
		/// It is built only for dynamic sets and stays null otherwise.
		/// </summary>
		private readonly string _dynamicDeserializerFormat;
		private readonly string _dynamicSerializeFormat;
		private readonly FieldInfo[] _properties;
		private readonly BmsRegister[] _registers;
		private readonly IRegisterSet _registerSet;

		public Exporter(IRegisterSet registerSet)
		{
			if (registerSet == null)
				throw new ArgumentNullException("registerSet");
			this._registerSet = registerSet;
			this._properties = ReflectionUtils.GetFields(registerSet);
			this._registers = ReflectionUtils.GetRegisters(registerSet);
			var dynregset = registerSet as IDynamicRegisterSet;
			if (dynregset == null)
				return;
			// Example: with DynamicTagFormat "Set{0}" the pattern is
			// \<Set([0-9]+)\>(.+)\<\/Set\1\>. The \1 back-reference lets a block end only at a
			// closing tag that carries the same index as its opening tag.
			this._dynamicDeserializerFormat = @"\<" + dynregset.DynamicTagFormat.Replace("{0}", "([0-9]+)") + @"\>(.+)\<\/" +
			                                  dynregset.DynamicTagFormat.Replace("{0}", @"\1") + @"\>";
			// The same example yields "<Set{0}>{1}</Set{0}>". The {0} inside the tag format
			// survives because string.Format does not re-parse inserted arguments, and the literal
			// "{1}" becomes the body slot.
			this._dynamicSerializeFormat = string.Format("<{0}>{1}</{0}>", dynregset.DynamicTagFormat, "{1}");
		}

		public string Serialize()
		{
			if (!(this._registerSet is IDynamicRegisterSet))
				return this.FixedSerialize();
			return this.DynamicSerialize();
		}

		private string FixedSerialize()
		{
			var sb = new StringBuilder();
			foreach (FieldInfo fi in this._properties)
			{
				try
				{
					var register = fi.GetValue(this._registerSet) as BmsRegister;
					// Fields whose names start with an underscore are left out. An exception from
					// one field is swallowed, so only that field's element is missing from the
					// output.
					if (register == null || fi.Name[0] == '_')
						continue;
					sb.AppendFormat(FixedSerializeFormat, fi.Name, register.Serialize());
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
			var ds = ReflectionUtils.GetCustomRegisterSets(this._registerSet);
			for (int i = 0; i < ds.Length; i++)
			{
				try
				{
					// Block i holds the recursive serialization of the i-th child set, tagged with
					// i as its index.
					sb.AppendFormat(this._dynamicSerializeFormat, i, Serialize(ds[i]));
				}
				catch (Exception)
				{
				}
			}
			return sb.ToString();
		}

		public bool Deserialize(string value)
		{
			if (!(this._registerSet is IDynamicRegisterSet))
				return this.FixedDeserialize(value);
			return this.DynamicDeserialize(value);
		}

		private bool FixedDeserialize(string value)
		{
			var doc = new XmlDocument();
			// Wrapping the text in a root element lets several sibling elements parse as one
			// document. Malformed text throws from LoadXml.
			doc.LoadXml("<root>" + value + "</root>");
			foreach (XmlElement xel in doc["root"])
			{
				// First throws if an element's name matches no field, and that exception aborts
				// the whole load.
				var register =
					this._properties
					    .First(fi => fi.Name == xel.Name)
					    .GetValue(this._registerSet) as BmsRegister;
				if (register == null)
					continue;
				// Nested sets receive their inner markup so that their own child elements survive.
				// Plain registers receive only the text.
				if (register is IRegisterSet)
				{
					register.Deserialize(xel.InnerXml);
					continue;
				}
				register.Deserialize(xel.InnerText);
			}
			return true;
		}

		private bool DynamicDeserialize(string value)
		{
			var ds = ReflectionUtils.GetCustomRegisterSets(this._registerSet);
			var parts = this.GetDynamicRegisterSets(value);
			// Bodies are assigned in match order, not by the index in their tags. If the counts
			// differ, the surplus on either side is ignored; for example, three child sets and two
			// blocks fill only the first two sets.
			for (int i = 0; i < ds.Length && i < parts.Length; i++)
			{
				DeSerialize(ds[i], parts[i]);
			}
			return true;
		}

		private string[] GetDynamicRegisterSets(string xml)
		{
			return Regex.Matches(xml, this._dynamicDeserializerFormat, RegexOptions.Singleline).Cast<Match>().Select(m => m.Groups[2].Value).ToArray();
		}

		public bool AddToDictionary(ref Dictionary<string, ValidatableValue> ret, PrilaLix_Settings settings, ReadMode displayMode)
		{
			if (!(this._registerSet is IDynamicRegisterSet))
				return this.FixedAddToDictionary(ref ret, settings, displayMode);
			return this.DynamicFixedAddToDictionary(ref ret, settings, displayMode);
		}

		private bool FixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, PrilaLix_Settings settings,
		                                  ReadMode displayMode)
		{
			foreach (FieldInfo fi in this._properties.Where(fi => fi.Name[0] != '_'))
			{
				var register = fi.GetValue(this._registerSet) as BmsRegister;
				if (register == null)
					continue;
				var attr =
					fi
					.GetCustomAttributes(typeof (PrintSettingsPropertyAttribute), true)
					.FirstOrDefault() as PrintSettingsPropertyAttribute;
				// A register is listed when a non-None mode has all of its bits present in the
				// register's ReadMode, or when its print-settings attribute demands it. Add throws
				// if two registers produce the same name.
				if ((displayMode != ReadMode.None && (register.ReadMode & displayMode) == displayMode) ||
				    (attr != null && attr.MustPrint(fi, settings)))
				{
					string name;
					string parsed;
					register.MakeReadable(out name, out parsed);
					ret.Add(name, new ValidatableValue(parsed));
				}
				// Nested sets are descended into whether or not the parent register itself was
				// listed.
				if (!(register is IRegisterSet))
					continue;
				var e = new Exporter(register as IRegisterSet);
				e.AddToDictionary(ref ret, settings, displayMode);
			}
			return true;
		}
		
		private bool DynamicFixedAddToDictionary(ref Dictionary<string, ValidatableValue> ret, PrilaLix_Settings settings, ReadMode displayMode)
		{
			foreach (var e in ReflectionUtils.GetCustomRegisterSets(this._registerSet).Select(t => new Exporter(t)))
			{
				e.AddToDictionary(ref ret, settings, displayMode);
			}
			return true;
		}

		internal static string Serialize(IRegisterSet regset)
		{
			if (regset == null)
				throw new ArgumentNullException("regset");
			var exporter = new Exporter(regset);
			return exporter.Serialize();
		}

		internal static void DeSerialize(IRegisterSet regset, string xml)
		{
			if (regset == null)
				throw new ArgumentNullException("regset");
			if (xml == null)
				throw new ArgumentNullException("xml");
			var exporter = new Exporter(regset);
			exporter.Deserialize(xml);
		}

		internal static string[] GetDynamicRegisterSets(IRegisterSet regset, string xml)
		{
			if (regset == null)
				throw new ArgumentNullException("regset");
			if (xml == null)
				throw new ArgumentNullException("xml");
			var exporter = new Exporter(regset);
			return exporter.GetDynamicRegisterSets(xml);
		}
	}
}
