using System;
using System.Globalization;

namespace BelnoRo.Text
{
   /// <summary>
   /// Maps <see cref="Languages"/> to the culture tags that the program sets on its threads and
   /// puts into {lang} addresses and file names.
   /// </summary>
   public static class LanguagesExtensions
   {
      /// <summary>
      /// The IETF tag of the language, e.g. "en-US"; English is the fallback.
      /// </summary>
      public static string GetIetfTag(this Languages language)
      {
         switch (language)
         {
            case Languages.Nederlands:
               return "nl-NL";
            case Languages.Deutsch:
               return "de-DE";
            case Languages.中国版:
               return "zh-CN";
            case Languages.Spanish:
               return "es-ES";
            default:
               return "en-US";
         }
      }

      /// <summary>
      /// The language of the current UI culture (its two-letter code), English when none matches.
      /// </summary>
      public static Languages CurrentUiCultureLanguage
      {
         get
         {
            string code = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName + "-";
            foreach (Languages language in Enum.GetValues(typeof(Languages)))
            {
               if (language.GetIetfTag().StartsWith(code, StringComparison.OrdinalIgnoreCase))
                  return language;
            }
            return Languages.English;
         }
      }
   }
}
