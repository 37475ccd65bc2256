using System;
using System.IO;

namespace BelnoRo.Backups.FileCopier
{
	/// <summary>
	/// Copies or moves a source tree into a destination, copying only files whose last write time
	/// is at or after LastSuccess.
	/// </summary>
	public class FileMover
	{
		public FileMover( string dst, string src, DateTime lastSuccess )
		{
			if( dst == null )
				throw new ArgumentException( @"dst cannot be null" );
			if( src == null )
				throw new ArgumentException( @"src cannot be null" );
			Destination = dst;
			Source = src;
			LastSuccess = lastSuccess;
		}

		public string Destination { get; }

		public string Source { get; }
		public DateTime LastSuccess { get; private set; } = DateTime.Now;

		/// <summary>
		/// Directory.Delete without recursion fails on a folder that still has content.
		/// </summary>
		private static void Delete( string path )
		{
			if( File.Exists( path ) ) File.Delete( path );
			if( Directory.Exists( path ) ) Directory.Delete( path );
		}

		/// <summary>
		/// The start time is taken before copying, so files touched during the copy are picked up
		/// again on the next pass.
		/// </summary>
		public bool CopyTree()
		{
			if( !AllValid() )
				return false;
			DateTime startTime = DateTime.UtcNow;
			// Any single failed file or folder leaves LastSuccess unchanged, so the next pass
			// retries everything since the previous success.
			if( !CopyAll( new DirectoryInfo( Destination ), new DirectoryInfo( Source ), null ) )
				return false;
			LastSuccess = startTime;
			return true;
		}

		public bool MoveTree()
		{
			if( !AllValid() )
				return false;
			DateTime startTime = DateTime.Now.ToUniversalTime();
			if( !CopyAll( new DirectoryInfo( Destination ), new DirectoryInfo( Source ), Delete ) )
				return false;
			LastSuccess = startTime;
			return true;
		}

		/// <summary>
		/// Resetting to MinValue makes the next pass copy every file.
		/// </summary>
		public void ForceBackupAll()
		{
			LastSuccess = DateTime.MinValue;
		}

		/// <summary>
		/// Creates the destination if needed, then rejects it when read-only or when reading its
		/// access control is denied.
		/// </summary>
		private bool AllValid()
		{
			if( !Directory.Exists( Source ) ) return false;
			try
			{
				if( !Directory.Exists( Destination ) ) Directory.CreateDirectory( Destination );
			}
			catch( Exception )
			{
				return false;
			}
			if( File.GetAttributes( Destination ).HasFlag( FileAttributes.ReadOnly ) ) return false;
			try
			{
				Directory.GetAccessControl( Destination );
			}
			catch( UnauthorizedAccessException )
			{
				return false;
			}
			catch( PlatformNotSupportedException )
			{
				// Mono reads no access control: the copy itself then finds a folder it may not write.
			}
			return true;
		}

		private bool CopyAll( DirectoryInfo dst, DirectoryInfo src, Action<string> onSuccess )
		{
			bool allSucceeded = true;
			// Source and destination are compared case-insensitively, as Windows paths are.
			if( string.Equals( dst.FullName, src.FullName, StringComparison.CurrentCultureIgnoreCase ) )
				return false; // cannot copy into into itself.
			try
			{
				if( !Directory.Exists( dst.FullName ) ) Directory.CreateDirectory( dst.FullName );
			}
			catch( Exception )
			{
				return false;
			}
			foreach( FileInfo fi in src.GetFiles() )
				if( fi.LastWriteTimeUtc >= LastSuccess )
					try
					{
						fi.CopyTo( Path.Combine( dst.ToString(), fi.Name ), true );
						onSuccess?.Invoke( fi.FullName );
					}
					catch( Exception )
					{
						allSucceeded = false;
					}
			foreach( DirectoryInfo diSourceSubDir in src.GetDirectories() )
			{
				DirectoryInfo nextTargetSubDir = dst.CreateSubdirectory( diSourceSubDir.Name );
				// A subfolder is passed to onSuccess only after all of its contents succeeded; in
				// a move this deletes the emptied source folder.
				if( CopyAll( nextTargetSubDir, diSourceSubDir, onSuccess ) )
					try
					{
						onSuccess?.Invoke( diSourceSubDir.FullName );
					}
					catch( Exception )
					{
						allSucceeded = false;
					}
				else
					allSucceeded = false;
			}
			return allSucceeded;
		}
	}
}
