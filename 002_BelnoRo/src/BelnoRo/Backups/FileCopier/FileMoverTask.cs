/*
 * Runs one FileMover repeatedly on a background thread, copying or moving the tree on each pass
 * and pausing Interval seconds between passes. Start and Stop flip an atomic flag that the loop
 * checks before each pass.
 */
using System;
using System.Threading;
using BelnoRo.Core;
using BelnoRo.Core.Atomics;

namespace BelnoRo.Backups.FileCopier
{
	public enum FileAction
	{
		Copy,
		Move
	}

	public class FileMoverTask
	{
		private readonly FileAction _action;
		private readonly FileMover _fileMover;
		private readonly AtomicBool _running = new AtomicBool();
		private Thread _worker;
		/// <summary>
		/// The pause between passes, in seconds; 0 or less means no pause.
		/// </summary>
		public int Interval { get; set; } = 10;

		public FileMoverTask( string dst, string src, DateTime lastSuccess, FileAction action )
		{
			_fileMover = new FileMover( dst, src, lastSuccess );
			_worker = Utils.CreateGlobalThread( Run, "File mover background thread", true );
			_action = action;
		}


		public void Start()
		{
			if( !_running )
			{
				_running.Set( true );
				// A thread that has already run cannot be started again, so a fresh one is made after a Stop.
				if( _worker.ThreadState != ThreadState.Unstarted )
					_worker = Utils.CreateGlobalThread( Run, "File mover background thread", true );
				_worker.Start();
			}
		}

		public void Stop()
		{
			// Reading the flag before clearing it means Join is called only when a thread was
			// started. Join can wait until the current pass and its sleep end.
			bool wasRunning = _running;
			_running.Reset();
			if( wasRunning )
				_worker.Join();
		}

		public bool Running => _running;

		private void Run()
		{
			while( _running )
			{
				switch( _action )
				{
					case FileAction.Copy:
						_fileMover.CopyTree();
						break;
					case FileAction.Move:
						_fileMover.MoveTree();
						break;
				}
				// The flag is checked only after the sleep, so a Stop takes effect after up to
				// Interval seconds.
				if( Interval > 0 )
					Thread.Sleep( Interval * 1000 );
			}
		}
	}
}
