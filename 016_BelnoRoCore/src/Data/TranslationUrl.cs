/*
 * Resolves a URL template; every language is valid while Supported is null, otherwise only the
 * listed ones.
 */
using System.Linq;
using BelnoRo.Text;

namespace BelnoRo.Core.Data
{
	public class TranslationUrl : TranslationObject
	{
		public TranslationUrl(string url) : base(url)
		{
		}

		protected override bool IsValid(Languages lang, string challenge)
		{
			return !(this.Supported != null && !this.Supported.Contains(lang));
		}

		public Languages[] Supported { get; set; }
	}
}
