/*
 * Serializes charge start requests: callers queue actions, and one scheduler thread started in the
 * static constructor runs them one at a time with a one-second pause after each. Application exit
 * cancels the shared token, which ends the loop the next time it waits for a request.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Windows.Forms;

namespace BelnoRo.Core
{
    public static class ChargeScheduler
    {
        const int DELAY_IN_MS_BETWEEN_CHARGER_ENABLE = 1000;

        private static readonly BlockingCollection<Action> ChargeRequests;
        private static readonly CancellationTokenSource TokenSource;
        private static readonly CancellationToken Token;
        private static readonly Thread Scheduler;

        static ChargeScheduler()
        {
            ChargeRequests = new BlockingCollection<Action>();
            TokenSource = new CancellationTokenSource();
            Token = TokenSource.Token;
            Scheduler = Utils.StartGlobalThread(Schedule, "Charge Scheduler", true, ApartmentState.MTA);
            Application.ApplicationExit += Application_ApplicationExit;
        }

        private static void Schedule()
        {
            try
            {
                while (true)
                {
                    // Take blocks until an action arrives; once the token is cancelled it throws
                    // OperationCanceledException, caught below to end the thread.
                    var action = ChargeRequests.Take(Token);
                    // A throwing action is swallowed so that later requests still run.
                    try { action(); }
                    catch (Exception) { }
                    // The pause follows failed actions too, so successive starts are at least a
                    // second apart.
                    Thread.Sleep(DELAY_IN_MS_BETWEEN_CHARGER_ENABLE);
                }
            }
            catch (OperationCanceledException) { }            
        }

        private static void Application_ApplicationExit(Object sender, EventArgs args)
        {
            TokenSource.Cancel();
        }

        public static void ReqeustStartEvent(Action action)
        {
            ChargeRequests.Add(action);
        }
    }
}
