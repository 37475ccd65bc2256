/*
 * Holds seven company contact strings and persists each one under a fixed key through
 * PersistentVariableHandler, scoped by the assembly GUID from Utils. Save writes every field and
 * Load overwrites every field, and any key that can't be read comes back as an empty string. The
 * static TextLayout builds a freshly loaded instance, so it shows the stored values rather than
 * unsaved edits on an existing object.
 */
using System;
using System.Linq;
using BelnoRo.Core;
using BelnoRo.Core.Logic;

namespace BelnoRo.Logic
{
    [Serializable]
    public class CompanyInfo : ICompanyInfo
    {
        #region "Settings"

        /// <summary>
        /// Storage keys shared by Save and Load; renaming one leaves the previously stored value
        /// unreachable.
        /// </summary>
        const string SettingsCompanyName = "CompanyName";
        const string SettingsCompanyEmail = "CompanyEmail";
        const string SettingsCompanyAdres = "CompanyAdres";
        const string SettingsCompanyPostCode = "CompanyPostCode";
        const string SettingsCompanyCity = "CompanyCity";
        const string SettingsCompanyCountry = "CompanyCountry";
        const string SettingsCompanyWebsite = "CompanyWebsite";

        #endregion

        #region "Con(de)structors"

        /// <summary>
        /// Does not load, so every property keeps its empty-string initializer.
        /// </summary>
        public CompanyInfo() : this(false) { }

        #endregion

        #region "Properties"

        public string CompanyName { get; set; } = "";

        public string CompanyEmail { get; set; } = "";

        public string CompanyAdres { get; set; } = "";

        public string CompanyPostCode { get; set; } = "";

        public string CompanyCity { get; set; } = "";

        public string CompanyCountry { get; set; } = "";

        public string CompanyWebsite { get; set; } = "";

        public CompanyInfo(bool autoLoad)
        {
            // Property initializers have already set each field to an empty string, so Load
            // replaces them with the stored values.
            if (autoLoad) {
                Load();
            }
        }
        

        /// <summary>
        /// String.Any checks for at least one character, so this is true only when name, email and
        /// website are all non-empty; the address fields are not required.
        /// </summary>
        public bool FullInfoProvided => 
            CompanyName.Any()
            && CompanyEmail.Any()
            && CompanyWebsite.Any();
                

        #endregion


        #region "Methods"

        /// <summary>
        /// The result of each TrySetValue is not checked, so a write that fails goes unreported.
        /// </summary>
        public void Save()
        {
            SavePersistentVar(SettingsCompanyName, CompanyName);
            SavePersistentVar(SettingsCompanyEmail, CompanyEmail);
            SavePersistentVar(SettingsCompanyAdres, CompanyAdres);
            SavePersistentVar(SettingsCompanyPostCode, CompanyPostCode);
            SavePersistentVar(SettingsCompanyCity, CompanyCity);
            SavePersistentVar(SettingsCompanyCountry, CompanyCountry);
            SavePersistentVar(SettingsCompanyWebsite, CompanyWebsite);
        }

        public void Load()
        {
            CompanyName = GetPersistentVar(SettingsCompanyName);
            CompanyEmail = GetPersistentVar(SettingsCompanyEmail);
            CompanyAdres = GetPersistentVar(SettingsCompanyAdres);
            CompanyPostCode = GetPersistentVar(SettingsCompanyPostCode);
            CompanyCity = GetPersistentVar(SettingsCompanyCity);
            CompanyCountry = GetPersistentVar(SettingsCompanyCountry);
            CompanyWebsite = GetPersistentVar(SettingsCompanyWebsite);
        }

        public static string TextLayout => new CompanyInfo(true).PrivateTextLayout;

        private string PrivateTextLayout
            => $"Name:      {CompanyName}\r\nEmail:     {CompanyEmail}\r\nAdres:     {CompanyAdres}\r\nPostcode:  {CompanyPostCode}\r\nCity:      {CompanyCity}\r\nCountry:   {CompanyCountry}\r\nWebsite:   {CompanyWebsite}\r\n";


        /// <summary>
        /// Yields an empty string when the lookup reports failure.
        /// </summary>
        static string GetPersistentVar(string varName)
        {
            return (PersistentVariableHandler.TryGetValue(Utils.GetAssemblyGuid(), varName, out string result)) ? result : "";
        }
        static void SavePersistentVar(string varName, string value)
        {
            PersistentVariableHandler.TrySetValue(Utils.GetAssemblyGuid(), varName, value);
        }

        #endregion
    }
}
