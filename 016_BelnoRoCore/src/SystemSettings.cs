/*
 * Collects application-wide constants: the firmware folder name, language-specific manual and web
 * page locations, and default BMS communication retry counts.
 */
using System;
using BelnoRo.Core.Data;
using BelnoRo.Text;

namespace BelnoRo.Core
{
    public static class SystemSettings
    {
        public const String FirmwareFileLocation = "FirmwareFiles";

        /// <summary>
        /// Paths are relative to Utils.ApplicationPath and carry a {LANG} token in the file name.
        /// </summary>
        public static readonly TranslationFile UserManual = new TranslationFile(Utils.ApplicationPath, @"Docs\BatteryAnalyzer User manual_{LANG}.pdf");
        public static readonly TranslationFile ProfileCreationManual = new TranslationFile(Utils.ApplicationPath, @"Docs\BatteryAnalyzer MakeProfiles_{LANG}.pdf");
        /// <summary>
        /// Only English, Spanish and Deutsch are listed as supported for these pages.
        /// </summary>
        public static readonly TranslationUrl QuestionsAndAnswersUrl = new TranslationUrl("https://www.analyzer-vendor.example/{lang}/questions-and-answers/")
        {
            Supported = new[] { Languages.English, Languages.Spanish, Languages.Deutsch },
        };
        public static readonly TranslationUrl SoftwareWelcomesPages = new TranslationUrl("http://welcome.analyzer-vendor.example/{lang}/analyzer3/")
        {
            Supported = new[] { Languages.English, Languages.Spanish, Languages.Deutsch },
        };

        public const int DefaultBMSCommunicationRetries = 10;
        /// <summary>
        /// Defaults to zero, against ten for the general retry count.
        /// </summary>
        public const int DefaultBMSCommunicationNackRetries = 0;
    }
}
