/*
 * Parses a template holding one {lang} or {lang:Format} token. It records the token and turns the
 * format part into a TranslationFormat that sets letter case. Localizable swaps the token for a
 * language's tag in that case. TranslatedOrDefault asks the subclass's IsValid whether the result
 * is usable and otherwise returns the English form.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using BelnoRo.Text;

namespace BelnoRo.Core.Data
{
	public abstract class TranslationObject
	{
		/// <summary>
		/// Looks for a <see cref="Regex"/> capture group named lang, which is then used to replace the language within the name. 
		/// Example: xxxx/{lang}/xxx.htm gets replaced with "en-US" so the file becomes xxx/en-US/xxx.htm
		/// </summary>
		public static readonly Regex LanguageSelection = new Regex(@"^.*(?<lang>\{lang(?::.+)?\}).*$", RegexOptions.IgnoreCase | RegexOptions.Compiled);

		public TranslationFormat Format { get; }

		public string FormatString { get; }
		public string LanguageTag { get; }
		public string LanguageTagFormat => this.LanguageTag.Trim('{', '}');

		protected abstract bool IsValid(Languages lang, string challenge);

		protected TranslationObject(string str)
		{
			if (string.IsNullOrWhiteSpace(str))
			{
				throw new ArgumentNullException(nameof(str));
			}
			Match m = LanguageSelection.Match(str);
            if (m.Groups.Count < 2)
			{
				throw new System.FormatException("str is not properly formated str");
			}
			// The token is stored with its braces so Replace can swap it out as a whole.
			Group g = m.Groups["lang"];
			if (!g.Success)
			{
				throw new System.FormatException("{lang} is not found in str");
			}
			this.FormatString = str;
			this.LanguageTag = g.Value;
			// Without a colon, IndexOf gives -1, so the whole text is parsed: {lang} selects the
			// lang format and {lang:LANG} selects LANG. The parse is case-sensitive.
			if (!Enum.TryParse(this.LanguageTagFormat.Substring(this.LanguageTagFormat.IndexOf(':') + 1), out TranslationFormat format))
			{
				throw new ArgumentException("Unknown translation format, use (" + string.Join(" / ", Enum.GetNames(typeof(TranslationFormat))) + ")", nameof(str));
			}
			this.Format = format;
		}

		/// <summary>
		/// With an IETF tag of en-US, LANG gives EN-US, Lang gives En-US and lang gives en-us;
		/// other formats keep the tag as is.
		/// </summary>
		public string LanguageString(Languages lang)
		{
			string ietf = lang.GetIetfTag();
			switch (this.Format)
			{
				case TranslationFormat.LANG:
					return ietf.ToUpperInvariant();

				case TranslationFormat.Lang:
					// Only the first letter is upper-cased, culture-invariant like LANG.
					return ietf.Length > 0 ? char.ToUpperInvariant(ietf[0]) + ietf.Substring(1) : ietf;

				case TranslationFormat.lang:
					return ietf.ToLowerInvariant();

				default:
					return ietf;
			}
		}

		public string Default => this.FormatString.Replace(this.LanguageTag, this.LanguageString(Languages.English));

		public string Localizable(Languages lang) => this.FormatString.Replace(this.LanguageTag, this.LanguageString(lang));

		public string TranslatedOrDefault(Languages lang)
		{
			string translated = this.Localizable(lang);
			if (!this.IsValid(lang, translated))
			{
				return this.Default;
			}
			else
			{
				return translated;
			}
		}

		public override string ToString()
		{
			return this.GetType().Name + ": " + this.Default;
		}
	}
}
