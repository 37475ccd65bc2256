/*
 * Resource keys that the Localized* attributes on the settings properties look up in the resource
 * set named by ResourcePath. Each value must match a key that the Resource class reads with
 * GetString.
 */
namespace BelnoRo.Backups.FileCopier
{
	public class ResourceStrings
	{

		/// <summary>
		/// Matches the base name used by Resource.ResourceManager.
		/// </summary>
		public const string ResourcePath = "BelnoRo.Backups.FileCopier.Resource";

		#region General

		public const string NameEnable = "nameEnable";
		public const string DescEnable = "descEnable";
		public const string NameInterval = "nameInterval";
		public const string DescInterval = "descInterval";

		#endregion
		
		#region Cleanup

		public const string CatAutomaticCleanup = "catCleanup";
		public const string NameCleanupAfterDaysEnable = "nameCleanupAfterDaysEnable";
		public const string DescCleanupAfterDaysEnable = "descCleanupAfterDaysEnable";
		public const string NameCleanupAfterDays = "nameCleanupAfterDays";
		public const string DescCleanupAfterDays = "descCleanupAfterDays";

		#endregion

		#region Destinations

		/// <summary>
		/// Also serves as the category for PluginEnabled and Interval.
		/// </summary>
		public const string CatActivate = "catActive";
		public const string NameActive = "nameActive";
		public const string DescActive = "descActive";

		public const string NameDestination = "nameDestination";
		public const string DescDestination = "descDestination";

		public const string CatDestination1 = "catDestination1";
		public const string CatDestination2 = "catDestination2";
		public const string CatDestination3 = "catDestination3";
		public const string CatDestination4 = "catDestination4";
		public const string CatDestination5 = "catDestination5";

		#endregion
	}
}
