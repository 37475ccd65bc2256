/*
 * Generates a C header and source pair holding key material from the programming parameters. The
 * header is copied unchanged from its template. In the source template, every line made only of
 * indentation and a <<<Name>>> tag is replaced by the matching bytes as C array rows that keep
 * that indentation. Both files use fixed relative names, so they are written to the current
 * directory, replacing earlier copies.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using DalteVo.Firmware.LibFiles.Data.LayoutDescription.Definitions;
using DalteVo.Firmware.LibFiles.WebData;

namespace DalteVo.Firmware.LibFiles.Control
{
	public static class KeysGenerator
	{
		public const string HeaderFile = "encryption_key.h";
		public const string SourceFile = "encryption_key.c";

		private static readonly Regex TagMatcher = new Regex(@"^([ \t]*\<\<\<[a-z0-9]+\>\>\>)$", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Multiline | RegexOptions.Compiled);

		public static void GenerateKey(IWebDataCollection config)
		{
			// Existing files are deleted first because File.OpenWrite does not truncate, so a
			// shorter new text would leave old bytes at the end.
			if (File.Exists(HeaderFile))
				File.Delete(HeaderFile);
			using (StreamWriter writer = new StreamWriter(File.OpenWrite(HeaderFile)))
				writer.Write(TemplateFiles.encryption_key_h);

			string sourceContent = new StringBuilder(TemplateFiles.encryption_key_c).ToString();
			var matchList = TagMatcher.Matches(sourceContent);
			foreach (Match m in matchList)
			{
				string line = m.Captures[0].Value;
				string tag = line.TrimStart();
				int prefixLength = line.Length - tag.Length;
				string prefix = line.Substring(0, prefixLength);
				string replacement = ReplaceTag(config, prefix, tag);
				// String.Replace changes every identical line, so a tag repeated with the same
				// indentation is filled on its first match and later matches find nothing to
				// replace.
				sourceContent = sourceContent.Replace(line, replacement);
			}
			if (File.Exists(SourceFile))
				File.Delete(SourceFile);
			using (StreamWriter writer = new StreamWriter(File.OpenWrite(SourceFile)))
				writer.Write(sourceContent);
		}

		private static string ReplaceTag(IWebDataCollection config, string prefix, string tag)
		{
			// The switch compares case-sensitively while the regex ignores case, so a tag such as
			// <<<halfkey>>> is matched but throws ArgumentException here.
			switch (tag)
			{
				case "<<<BootloaderChecksumKey>>>":
					return CArray(prefix, config.ProgrammingParam.BootloaderChecksumKey);
				case "<<<ApplicationChecksumKey>>>":
					return CArray(prefix, config.ProgrammingParam.ApplicationChecksumKey);
				case "<<<HalfKey>>>":
					return CArray(prefix, config.ProgrammingParam.KeySplitMask);
				case "<<<FinalKey>>>":
					return CArray(prefix, config.ProgrammingParam.MasterKey);
				case "<<<SigningHmac>>>":
					return CArray(prefix, Utils.ToArray((byte)0, 20));
				case "<<<SigningEcdsa>>>":
					return CArray(prefix, Utils.ToArray((byte)0, 64));
				case "<<<InstallationIV>>>":
					return CArray(prefix, Utils.ToArray((byte)0, 64));
				default:
					throw new ArgumentException("Tag not supported: " + tag, "tag");
			}
		}

		public static string CArray(string prefix, byte[] data)
		{
			// Bytes are grouped by Utils.SplitBlocks with 8, and each group becomes one row of
			// prefix, uppercase 0xNN values and a trailing comma. For example, a tab prefix with
			// bytes 1 and 171 gives a tab, then "0x01, 0xAB,". Rows are joined with \n.
			var lines = Utils.SplitBlocks(data, 8).Select(x => prefix + string.Join(", ", x.Select(a => string.Format("0x{0:X2}", a))) + ",");
			return string.Join("\n", lines);
		}
	}
}
