/*
 * Runs tasks one at a time, in queue order, on a dedicated thread that the constructor creates and
 * Start launches. QueueTask puts tasks into a blocking collection, and the thread's loop takes
 * each one, executes it, counts it and logs any fault. The ExecuteDelegate overloads run a
 * delegate directly when called on that thread; otherwise they wrap it in a task on this scheduler
 * and may wait for it. Dispose completes adding, cancels the token, then waits on the semaphore
 * the loop releases on exit before disposing the shared objects.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using BelnoRo.Core;
using BelnoRo.Core.Logging;

namespace BelnoRo.Logic.Threading
{
	public sealed class SingleThreadTaskScheduler : TaskScheduler, IDisposable
	{
		/// <summary>
		/// These are running totals. The *Last fields keep their values from the previous warning
		/// so the log can show the change since then.
		/// </summary>
		volatile uint _tasksExecuted = 0;
		volatile uint _tasksQueued = 0;
		ulong _tasksQueuedLast = 0;
		ulong _tasksExecutedLast = 0;
		bool _printedCurrentTask = false;
		/// <summary>
		/// A warning is logged when the queue length is a multiple of this value, such as 500, 1000
		/// or 1500 pending tasks.
		/// </summary>
		const int NEXT_COUNT_WARNING = 500;

		readonly object _mutex = new object();
		readonly Thread _thread;
		readonly SemaphoreSlim _stopped = new SemaphoreSlim(0, 1);
		readonly BlockingCollection<Task> _tasks = new BlockingCollection<Task>();
		readonly ILogger _logger;
		readonly CancellationTokenSource _cancelTokenSource = new CancellationTokenSource();
		CancellationToken _cancelToken;
		Task _task = null;

		public SingleThreadTaskScheduler(string threadName, ILogger logger)
		{
			_logger = logger;
			_thread = Utils.CreateGlobalThread(runSingleThreadTaskScheduler, threadName);
			_cancelToken = _cancelTokenSource.Token;
		}

		~SingleThreadTaskScheduler()
		{
			Dispose(false);
		}

		/// <summary>
		/// Suspends the thread, captures its stack and resumes it. The helper thread also calls
		/// Resume after 200 ms in case this thread never gets past Suspend. Returns null if the
		/// capture or the final Resume fails.
		/// </summary>
		private StackTrace GetStackTrace(Thread thread)
		{
			StackTrace stacktrace = null;
			ManualResetEventSlim ready = new ManualResetEventSlim();

			Utils.StartGlobalThread(() =>
			{
				ready.Set();
				Thread.Sleep(200); // let the thread activate
				try { thread.Resume(); } catch { } // this might throw if we don't get to pause the thread
			}, "Get stack trace of single thread task scheduler: " + thread.Name);

			ready.Wait();
			thread.Suspend();

			try
			{
				stacktrace = new StackTrace(thread, true);
			}
			catch { }
			finally
			{
				try { thread.Resume(); }
				catch { stacktrace = null; }
			}

			return stacktrace;
		}

		private void UpdateStatistics(string caller)
		{
			// With a count of 1000, 1000 % 500 == 0, so a warning is logged; with 999, nothing is
			// logged.
			int count = _tasks.Count;
			if (count >= NEXT_COUNT_WARNING && count % NEXT_COUNT_WARNING == 0)
			{
				ulong diffQueued = 0;
				ulong diffExecuted = 0;
				string stacktrace = null;
				bool threadWasNotAlive = false;

				if (_tasksExecutedLast == _tasksExecuted)
				{
					if (!_printedCurrentTask)
					{
						_printedCurrentTask = true;
					}
				}
				else
				{
					_printedCurrentTask = false;
				}

				// Each difference covers the span since the last warning. For example, 4000
				// executed now and 3500 last gives 500.
				diffQueued = _tasksQueued - _tasksQueuedLast;
				diffExecuted = _tasksExecuted - _tasksExecutedLast;
				_tasksExecutedLast = _tasksExecuted;
				_tasksQueuedLast = _tasksQueued;

				_logger.LogInfo(Source.Global, "TaskScheduler.{0}(): Warning! {1} Tasks waiting in thread '{2}': executed {3}/{4} queued {5}/{6} running task '{7}'", caller, count, _thread.Name, diffExecuted, _tasksExecuted, diffQueued, _tasksQueued, _task?.Status);

				if (stacktrace != null)
				{
					_logger.LogWarning(Source.Global, "Running task stacktrace: \r\n{0}", stacktrace);
				}
				else
				{
					if (threadWasNotAlive)
					{
						_logger.LogWarning(Source.Global, "Tried to get stack trace, but we failed");
					}
				}
			}
		}

		private void runSingleThreadTaskScheduler()
		{
			try
			{
				while (!_tasks.IsCompleted && !_tasks.IsAddingCompleted)
				{
					// A timeout of -1 waits with no limit. Cancellation from Close throws
					// OperationCanceledException, which the catch below swallows.
					if (!_tasks.TryTake(out _task, -1, _cancelToken))
					{
						break;
					}

					_cancelToken.ThrowIfCancellationRequested();

					// TryExecuteTask stores a task's exception in the task rather than throwing
					// it, so any fault is read from _task.Exception afterwards.
					TryExecuteTask(_task);
					_tasksExecuted++;

					lock (_mutex)
					{
						UpdateStatistics("run");                     
					}

					if (_task?.Exception != null)
					{
						Exception ex = _task.Exception.GetBaseException();
						_logger.Log(Source.Global, ex, "Error while executing task");
					}

					if (_tasks.IsCompleted)
					{
						break;
					}
				}
			}
			catch (OperationCanceledException) { }
			catch (ObjectDisposedException) { }
			catch (Exception ex)
			{
				if (!_cancelToken.IsCancellationRequested)
				{
					_logger.Log(Source.Global, ex);
				}
			}

			// Dispose blocks until this release, so the loop must reach this line on every exit
			// path.
			_stopped.Release();
		}

		/// <summary>
		/// Removed tasks are not run by this scheduler.
		/// </summary>
		public void ClearQueue()
		{
			while (_tasks.Count > 0)
			{
				_tasks.TryTake(out _);
			}
		}

		public void Start()
		{
			_thread.Start();
		}

		protected override void QueueTask(Task task)
		{
			if (!_tasks.IsCompleted && !_tasks.IsAddingCompleted)
			{
				try
				{
					_tasks.Add(task);
					_tasksQueued++;

					lock (_mutex)
					{
						UpdateStatistics("queue");
					}						
				}
				catch (Exception ex)
				{
					_logger.Log(Source.Global, ex, "Could not add task");
				}
			}
		}

		protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
		{
			// Inlining is allowed only on the scheduler thread, which keeps every task on that one
			// thread.
			return Thread.CurrentThread != _thread ? false : TryExecuteTask(task);
		}

		public override int MaximumConcurrencyLevel => 1;

		protected override IEnumerable<Task> GetScheduledTasks() => _tasks.ToArray();

		public void ExecuteDelegate(Action del, bool waitForCompletion)
		{
			// On the scheduler thread the delegate runs directly. Queuing it and waiting there
			// would block on a task that only this same thread can run.
			if (_thread != Thread.CurrentThread)
			{
				Task task = new Task(del);
				task.Start(this);
				if (waitForCompletion)
				{
					task.Wait();
				}
			}
			else
			{
				del();
			}
		}

		public void ExecuteDelegate<TParameterType>(Action<TParameterType> del, TParameterType objectState, bool waitForCompletion)
		{
			if (_thread != Thread.CurrentThread)
			{
				Task task = new Task((object state) => { del((TParameterType)state); }, objectState);
				task.Start(this);
				if (waitForCompletion)
				{
					task.Wait();
				}
			}
			else
			{
				del(objectState);
			}
		}

		public TReturnType ExecuteDelegate<TReturnType>(Func<TReturnType> del)
		{
			if (_thread != Thread.CurrentThread)
			{
				Task<TReturnType> task = new Task<TReturnType>(del);
				task.Start(this);
				// The caller always waits here because the result is needed. A faulted task makes
				// Wait throw.
				task.Wait();
				return task.Result;
			}
			else
			{
				return del();
			}
		}

		public TReturnType ExecuteDelegate<TReturnType, TParameterType>(Func<TParameterType, TReturnType> del, TParameterType objectState)
		{
			if (_thread != Thread.CurrentThread)
			{
				Task<TReturnType> task = new Task<TReturnType>((object state) => { return del((TParameterType)state); }, objectState);
				task.Start(this);
				task.Wait();
				return task.Result;
			}
			else
			{
				return del(objectState);
			}
		}

		private void Close()
		{
			try
			{
				_tasks.CompleteAdding();
				_cancelTokenSource.Cancel();
			}
			catch (ObjectDisposedException) { } // ignore
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			// The finalizer path does nothing; only an explicit Dispose stops the thread.
			if (!disposing)
			{
				return;
			}

			Close();

			// This requires Start to have run, because only the running loop releases the
			// semaphore.
			_stopped.Wait();
			_stopped.Dispose();
			_cancelTokenSource.Dispose();
			_tasks.Dispose();
		}
	}
}
