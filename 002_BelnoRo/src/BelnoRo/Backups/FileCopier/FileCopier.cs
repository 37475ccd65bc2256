/*
 * Backup plugin that copies the backup tree to up to five configured folders and can then delete
 * old files from that tree. Starting builds one FileMover per destination returned by the
 * settings, seeding its last-success time from a persistent variable keyed by the destination
 * path, and Stopping drops them. DoBackup runs CopyTree on each mover and stores the new time as
 * ticks under that key and under an overall key, which later bounds cleanup. Settings arrive
 * through ParseXML or are edited in place through the settings UI.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.IO;
using System.Linq;
using System.Windows.Forms.Design;
using BelnoRo.Core;
using BelnoRo.Core.GUI.Extensions;
using BelnoRo.Core.Plugins;
using BelnoRo.Core.UISupport;
using BelnoRo.Core.UISupport.GridBox;
using BelnoRo.Text.Localization;

namespace BelnoRo.Backups.FileCopier
{
	public class FileCopier : IBackupPlugin
	{
		/// <summary>
		/// Persistent-variable key for the ticks of the latest successful copy to any destination.
		/// </summary>
		private const string _OverallLastSucceded = "OverallLastSucceded";
		private FileCopier_Settings _settings = new FileCopier_Settings();
		private readonly List<FileMover> _movers = new List<FileMover>();

		public override string Name => @"File Copier Plug-In";
		public override string SettingsGUID => Utils.GetAssemblyGuid();
		public override string Description => "Copies the measurement files to a different location, which can act as backup";
		public override string Author => "Example Maker";
		public override string Version => Utils.GetAssemblyVersion();
		public override bool DebugLogging { get; set; }
		#region ConfigUI

		public override string GetSettingsXML()
		{
			return _settings.GetXML();
		}

		protected override bool ParseXML( string settings )
		{
			var tmpSettings = FileCopier_Settings.ParseXML( settings );
			// A failed parse returns false and keeps the previous settings object.
			if( tmpSettings == null )
				return false;
			_settings = tmpSettings;
			return true;
		}

		public override ISettingsUI SettingsUI
		{
			// Each get wraps the current settings instance, so grid edits change the object the
			// plugin reads; a later ParseXML swaps in a new object.
			get { return new SettingsUI( Resource.nodeName, _settings ); }
		}

		#endregion

		#region Parent Calls Overrides

		protected override void Starting()
		{
			foreach( string destination in _settings.GetDestinations() )
			{
				string str = PluginManager.GetPresistentVariable( this, destination );
				// No stored value gives MinValue, so the first copy to a destination takes every
				// file; long.Parse throws on non-numeric text.
				DateTime lastSuccess = ( str != null ) ? new DateTime( long.Parse( str ) ) : DateTime.MinValue;
				_movers.Add( new FileMover( destination, BackupPath, lastSuccess ) );
			}
		}

		protected override void Stopping()
		{
			_movers.Clear();
		}

		protected override int DoBackup()
		{
			// Iterating a snapshot keeps a Stopping call that clears the list from breaking the
			// enumeration.
			foreach( FileMover mover in _movers.ToArray() )
				if( mover.CopyTree() )
				{
					PluginManager.SetPresistentVariable( this, mover.Destination, mover.LastSuccess.Ticks.ToString() );
					PluginManager.SetPresistentVariable( this, _OverallLastSucceded, mover.LastSuccess.Ticks.ToString() );
					// Cleanup runs once per successful destination, so it can run several times in
					// one pass.
					if( _settings.CleanupMeasurementsAfterDaysEnabled )
						CleanupSourceFiles();
				}
			return _settings.Interval;
		}

		#endregion

		#region Specific

		private void CleanupSourceFiles()
		{
			var olderTheninDays = DateTime.UtcNow.AddDays( -_settings.CleanupMeasurementsAfterDays );
			var lastSuccessFullDate = new DateTime( OverallLastSuccededTicks );
			// The cutoff is the earlier of two times. With 30 days, now 1 June and last success 20
			// May, it is 2 May; with last success 1 April it is 1 April, so files written since
			// then stay.
			var olderThenTicks = Math.Min( olderTheninDays.Ticks, lastSuccessFullDate.Ticks );
			CleanupDirectory( new DateTime( olderThenTicks ), BackupPath );
		}

		private long OverallLastSuccededTicks
		{
			get
			{
				long p;
				// A missing or unreadable value gives 0, the minimum ticks, so no file is older
				// than the cutoff and nothing is deleted.
				if( !long.TryParse( PluginManager.GetPresistentVariable( this, _OverallLastSucceded ), out p ) )
					p = 0;
				return p;
			}
		}

		/// <summary>
		/// Returns true when the folder ends up empty, so the caller can remove it; the top call
		/// ignores this, so BackupPath itself stays.
		/// </summary>
		private static bool CleanupDirectory( DateTime filesOlderThen, string folder )
		{
			foreach( var subfolder in Directory.GetDirectories( folder ) )
			{
				string subFolderPath = Path.Combine( folder, subfolder );
				if( CleanupDirectory( filesOlderThen, subFolderPath ) )
					Directory.Delete( subFolderPath );
			}
			foreach( string file in Directory.GetFiles( folder ) )
			{
				string filePath = Path.Combine( folder, file );
				if( File.GetLastWriteTimeUtc( filePath ) < filesOlderThen )
					File.Delete( filePath );
			}
			return Directory.GetFiles( folder ).Length == 0 && Directory.GetDirectories( folder ).Length == 0;
		}

		#endregion
	}
}
