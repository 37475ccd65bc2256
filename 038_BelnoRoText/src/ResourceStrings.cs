/*
 * Collects the resource-key strings for localizing property-grid labels: ResourcePath names the
 * resource set, and every other constant is a key looked up in it. Because they are const, they
 * can be passed as attribute arguments, for example LocalizedDisplayNameAttribute(NameLanguage,
 * ResourcePath). The attributes look the key up each time their text is read, so changing a
 * constant's value requires renaming the matching resource entry too.
 */
using BelnoRo.Text;
using BelnoRo.Text.Localization;
using System.Security.Permissions;
using System.ComponentModel;
using System.Resources;

namespace BelnoRo.Text
{
   /// <summary>
   /// With ResourcePath "BelnoRo.Text.Strings" and getEntryAssembly false, Helper.GetAssembly
   /// strips ".Strings" as if it were a file extension and loads assembly "BelnoRo.Text".
   /// ResourceManager then searches that assembly for the full "BelnoRo.Text.Strings" set.
   /// </summary>
   public static class ResourceStrings
   {
      //Property Category
      public const string ResourcePath = "BelnoRo.Text.Strings";
      /// <summary>
      /// Category keys go to LocalizedCategoryAttribute, which passes the key to its base and later
      /// receives it back in GetLocalizedString as the resource key; a null lookup result leaves
      /// the raw key as the category name.
      /// </summary>
      public const string CategoryFolderSettings = "catFolderSettings";
      public const string CategoryUISettings = "catUISettings";
      public const string CategoryMeasurementSettings = "catMeasurementSettings";
      public const string CategoryApplicationSettings = "catApplicationSettings";

      /// <summary>
      /// Name keys supply display text and Desc keys supply description text;
      /// ResourceManager.GetString returns null for a key missing from the set, so the attribute's
      /// DisplayName or Description would then be null.
      /// </summary>
      public const string NameBetaTester = "nameBetaTester";
      public const string DescBetaTester = "descBetaTester";
      public const string NameCollectStatistics = "nameCollectStatistics";
      public const string DescCollectStatistics = "descCollectStatistics";
      public const string NameAnalysisResultsFolder = "nameAnalysisResultsFolder";
      public const string DescAnalysisResultsFolder = "descAnalysisResultsFolder";
      public const string NameBatteryParametersFolder = "nameBatteryParametersFolder";
      public const string DescBatteryParametersFolder = "descBatteryParametersFolder";
      public const string NameDefaultDoPreCharge = "nameDefaultDoPreCharge";
      public const string DescDefaultDoPreCharge = "descDefaultDoPreCharge";
      public const string NameDefaultDoReCharge = "nameDefaultDoReCharge";
      public const string DescDefaultDoReCharge = "descDefaultDoReCharge";
      public const string NameDefaultEnableChargeCurrentMeasurement = "nameDefaultEnableChargeCurrentMeasurement";
      public const string DescDefaultEnableChargeCurrentMeasurement = "descDefaultEnableChargeCurrentMeasurement";
      public const string NameShowDischargeEndReason = "nameShowDischargeEndReason";
      public const string DescShowDischargeEndReason = "descShowDischargeEndReason";
      public const string NameSingleOutputDirectory = "nameSingleOutputDirectory";
      public const string DescSingleOutputDirectory = "descSingleOutputDirectory";
      public const string NameLanguage = "nameLanguage";
      public const string DescLanguage = "descLanguage";
      public const string NameAdministratorMode = "nameAdministratorMode";
      public const string DescAdministratorMode = "descAdministratorMode";
      public const string NameShowDemoDevice = "nameShowDemoDevice";
      public const string DescShowDemoDevice = "descShowDemoDevice";
      public const string NamePrintAfterMeasurement = "namePrintAfterMeasurement";
      public const string DescPrintAfterMeasurement = "descPrintAfterMeasurement";
      public const string NameBrowseProfileSelection = "nameBrowseProfileSelection";
      public const string DescBrowseProfileSelection = "descBrowseProfileSelection";
      /// <summary>
      /// Lookup compares this exact string, so the resource entry must have the same spelling and,
      /// by default, the same case.
      /// </summary>
      public const string NameAutoFillLastMeasurmentIdentifiers = "nameAutoFillLastMeasurmentIdentifiers";
      public const string DescAutoFillLastMeasurmentIdentifiers = "descAutoFillLastMeasurmentIdentifiers";
      public const string NameMeasurementDBDate = "nameMeasurementDBDate";
      public const string NameMeasurementDBTest = "nameMeasurementDBTest";
      public const string NameMeasurementDBManufacturer = "nameMeasurementDBManufacturer";
      public const string NameMeasurementDBBatterySerial = "nameMeasurementDBBatterySerial";
      public const string NameMeasurementDBCustomerName = "nameMeasurementDBCustomerName";
      public const string NameMeasurementDBDealerName = "nameMeasurementDBDealerName";
      public const string NameMeasurementDBCycleCount = "nameMeasurementDBCycleCount";
      public const string NameMeasurementDBCapacity = "nameMeasurementDBCapacity";
      public const string NameMeasurementDBMeasurementWarnings = "nameMeasurementDBMeasurementWarning";
   }
}
