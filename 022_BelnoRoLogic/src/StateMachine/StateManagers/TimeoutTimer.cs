using System;

namespace BelnoRo.Logic.StateMachine.StateManagers
{
    /// <summary>
    /// Counts the time a condition has held, in the milliseconds passed to Tick, up to TrickleTime
    /// (the trickle charge after a charge end condition is reached). Start and Reset report
    /// whether they changed anything, so the logics send their message only once per change; a
    /// timer made with a message reset time ignores a Reset until it has run that long, so a
    /// reading that crosses its threshold back and forth does not restart it every time.
    /// Serializable as the logics are, through its public properties.
    /// </summary>
    [Serializable]
    public class TimeoutTimer
    {
        public TimeoutTimer()
        {
        }

        public TimeoutTimer(int milliSeconds) : this(milliSeconds, 0)
        {
        }

        public TimeoutTimer(int milliSeconds, int messageResetTime)
        {
            TrickleTime = milliSeconds;
            MessageResetTime = messageResetTime;
        }

        /// <summary>
        /// The time, in ms, after which the running timer has finished.
        /// </summary>
        public long TrickleTime { get; set; }

        public long MessageResetTime { get; set; }

        public long Elapsed { get; set; }

        public bool Running { get; set; }

        /// <summary>
        /// Starts a stopped timer from zero; false when it already runs.
        /// </summary>
        public bool Start()
        {
            if (Running)
                return false;

            Elapsed = 0;
            Running = true;
            return true;
        }

        /// <summary>
        /// Stops a running timer; false when it does not run, or runs shorter than the message
        /// reset time.
        /// </summary>
        public bool Reset()
        {
            if (!Running || Elapsed < MessageResetTime)
                return false;

            Running = false;
            Elapsed = 0;
            return true;
        }

        public void Tick(int milliSeconds)
        {
            if (Running)
                Elapsed += milliSeconds;
        }

        public bool IsRunning()
        {
            return Running;
        }

        public bool HasFinished()
        {
            return Running && Elapsed >= TrickleTime;
        }
    }
}
