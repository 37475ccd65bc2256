/*
 * Resolves a path template with a {lang} token, using the English path when the localized file
 * does not exist.
 */
using System.IO;
using BelnoRo.Text;

namespace BelnoRo.Core.Data
{
	public class TranslationFile : TranslationObject
	{
		public TranslationFile(string path) : base(path)
		{
		}

		public TranslationFile(string location, string fileName) : this(Path.Combine(location, fileName))
		{
		}

		protected override bool IsValid(Languages lang, string challenge)
		{
			return File.Exists(challenge);
		}
	}
}
