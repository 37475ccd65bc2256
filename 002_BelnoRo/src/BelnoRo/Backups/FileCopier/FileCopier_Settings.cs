/*
 * Serializable settings object that is edited in a property grid and round-tripped as XML. The
 * attributes pull the category, name and description of each property from the resource keys in
 * ResourceStrings, choose check-box or folder editors and Yes/No converters, and declare the rules
 * for range and directory. GetDestinations turns the master switch and the five Active/Destination
 * pairs into the list of folders FileCopier builds movers for. The defaults are an interval of 10,
 * a cleanup age of 30 days, and empty destinations.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Xml.Serialization;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.UISupport.GridBox;
using BelnoRo.Text.Localization;

namespace BelnoRo.Backups.FileCopier
{
	[Serializable]
	public class FileCopier_Settings
	{
		/// <summary>
		/// When false, GetDestinations returns nothing, so no movers are built and no copying
		/// happens.
		/// </summary>
		private bool _pluginEnabled;
		private bool _cleanupMeasurementsAfterDaysEnabled;

		private bool _active1;
		private bool _active2;
		private bool _active3;
		private bool _active4;
		private bool _active5;
		/// <summary>
		/// The default equals the lower bound of the IntegerRule on Interval.
		/// </summary>
		private int _interval = 10;
		/// <summary>
		/// Subtracted from the current UTC time when the cleanup cutoff is computed.
		/// </summary>
		private int _cleanupMeasurementsAfterDays = 30;
		/// <summary>
		/// Empty rather than null: FileMover throws on a null destination.
		/// </summary>
		private string _destination1 = "";
		private string _destination2 = "";
		private string _destination3 = "";
		private string _destination4 = "";
		private string _destination5 = "";

		#region General

		/// <summary>
		/// Master switch read only by GetDestinations.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatActivate, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameEnable, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescEnable, ResourceStrings.ResourcePath)]
		[Editor( typeof (BooleanCheckBox), typeof (UITypeEditor) )]
		[TypeConverter( typeof (YesNoBooleanTypeConverter) )]
		public bool PluginEnabled
		{
			get { return _pluginEnabled; }
			set { _pluginEnabled = value; }
		}

		[LocalizedCategory(ResourceStrings.CatActivate, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName(ResourceStrings.NameInterval, ResourceStrings.ResourcePath)]
		[LocalizedDescription(ResourceStrings.DescInterval, ResourceStrings.ResourcePath)]
		[IntegerRule( 10, int.MaxValue )]
		public int Interval
		{
			get { return _interval; }
			set { _interval = value; }
		}
		#endregion

		#region Cleanup

		/// <summary>
		/// Checked after each successful destination copy in DoBackup.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatAutomaticCleanup, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameCleanupAfterDaysEnable, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescCleanupAfterDaysEnable, ResourceStrings.ResourcePath)]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool CleanupMeasurementsAfterDaysEnabled
		{
			get { return _cleanupMeasurementsAfterDaysEnabled; }
			set { _cleanupMeasurementsAfterDaysEnabled = value; }
		}

		/// <summary>
		/// Carries no range rule. With 0 the cutoff becomes the last overall success, since that is
		/// never later than now.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatAutomaticCleanup, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameCleanupAfterDays, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescCleanupAfterDays, ResourceStrings.ResourcePath)]
		public int CleanupMeasurementsAfterDays
		{
			get { return _cleanupMeasurementsAfterDays; }
			set { _cleanupMeasurementsAfterDays = value; }
		}

		#endregion

		#region Destinations

		/// <summary>
		/// Sharing a category key with Destination1 groups the pair together in the grid.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatDestination1, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameActive, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescActive, ResourceStrings.ResourcePath)]
		[Editor( typeof(BooleanCheckBox), typeof(UITypeEditor) )]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool Active1
		{
			get { return _active1; }
			set { _active1 = value; }
		}

		/// <summary>
		/// The directory rule flags ask that the folder exist and allow read and write; the folder
		/// editor lets the user browse for it.
		/// </summary>
		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[DirectoryRule( DirectoryRules.Exists | DirectoryRules.ReadWrite )]
		[LocalizedCategory(ResourceStrings.CatDestination1, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameDestination, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescDestination, ResourceStrings.ResourcePath)]
		public string Destination1
		{
			get { return _destination1; }
			set { _destination1 = value; }
		}

		/// <summary>
		/// The second pair follows the pattern of slot 1.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatDestination2, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameActive, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescActive, ResourceStrings.ResourcePath)]
		[Editor( typeof (BooleanCheckBox), typeof (UITypeEditor) )]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool Active2
		{
			get { return _active2; }
			set { _active2 = value; }
		}

		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[DirectoryRule( DirectoryRules.Exists | DirectoryRules.ReadWrite )]
		[LocalizedCategory(ResourceStrings.CatDestination2, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameDestination, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescDestination, ResourceStrings.ResourcePath)]
		public string Destination2
		{
			get { return _destination2; }
			set { _destination2 = value; }
		}

		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[LocalizedCategory(ResourceStrings.CatDestination3, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameActive, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescActive, ResourceStrings.ResourcePath)]
		[Editor( typeof (BooleanCheckBox), typeof (UITypeEditor) )]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool Active3
		{
			get { return _active3; }
			set { _active3 = value; }
		}

		/// <summary>
		/// Same directory rule as the other destination slots.
		/// </summary>
		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[DirectoryRule( DirectoryRules.Exists | DirectoryRules.ReadWrite )]
		[LocalizedCategory(ResourceStrings.CatDestination3, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameDestination, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescDestination, ResourceStrings.ResourcePath)]
		public string Destination3
		{
			get { return _destination3; }
			set { _destination3 = value; }
		}

		[LocalizedCategory(ResourceStrings.CatDestination4, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameActive, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescActive, ResourceStrings.ResourcePath)]
		[Editor( typeof (BooleanCheckBox), typeof (UITypeEditor) )]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool Active4
		{
			get { return _active4; }
			set { _active4 = value; }
		}

		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[DirectoryRule( DirectoryRules.Exists | DirectoryRules.ReadWrite )]
		[LocalizedCategory(ResourceStrings.CatDestination4, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameDestination, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescDestination, ResourceStrings.ResourcePath)]
		public string Destination4
		{
			get { return _destination4; }
			set { _destination4 = value; }
		}

		/// <summary>
		/// The fifth and last slot; GetDestinations reads no further.
		/// </summary>
		[LocalizedCategory(ResourceStrings.CatDestination5, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameActive, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescActive, ResourceStrings.ResourcePath)]
		[Editor( typeof (BooleanCheckBox), typeof (UITypeEditor) )]
		[TypeConverter( typeof( YesNoBooleanTypeConverter ) )]
		public bool Active5
		{
			get { return _active5; }
			set { _active5 = value; }
		}

		[Editor( typeof(System.Windows.Forms.Design.FolderNameEditor), typeof(UITypeEditor) )]
		[DirectoryRule( DirectoryRules.Exists | DirectoryRules.ReadWrite )]
		[LocalizedCategory(ResourceStrings.CatDestination5, ResourceStrings.ResourcePath)]
		[LocalizedDisplayName( ResourceStrings.NameDestination, ResourceStrings.ResourcePath)]
		[LocalizedDescription( ResourceStrings.DescDestination, ResourceStrings.ResourcePath)]
		public string Destination5
		{
			get { return _destination5; }
			set { _destination5 = value; }
		}

		#endregion

		/// <summary>
		/// Returns the active paths in slot order 1 to 5. For example, with the plugin enabled and
		/// only Active2 and Active5 set, it returns [Destination2, Destination5]. An active slot
		/// with an empty path is still included.
		/// </summary>
		public string[] GetDestinations()
		{
			var ret = new List<string>();
			// A disabled plugin yields an empty array whatever the Active flags are.
			if( !_pluginEnabled ) return ret.ToArray();
			if( _active1 ) ret.Add( _destination1 );
			if( _active2 ) ret.Add( _destination2 );
			if( _active3 ) ret.Add( _destination3 );
			if( _active4 ) ret.Add( _destination4 );
			if( _active5 ) ret.Add( _destination5 );
			return ret.ToArray();
		}

		#region ExportSettings

		public string GetXML()
		{
			// FileCopier returns this text as its settings XML, and SettingsUI returns it as the
			// current XML.
			return this.Serialize();
		}

		public static FileCopier_Settings ParseXML( string xml )
		{
			FileCopier_Settings result;
			// A failed deserialize gives null, which FileCopier.ParseXML treats as a rejected
			// input.
			return xml.Deserialize( out result ) ? result : null;
		}

		#endregion
	}
}
