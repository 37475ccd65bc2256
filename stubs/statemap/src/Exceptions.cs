// Stand-in for the statemap runtime library (State Machine Compiler): the errors of a context that
// has no current state, and of an event that the current state does not take.
using System;

namespace statemap
{
    [Serializable]
    public class StateUndefinedException : Exception
    {
        public StateUndefinedException() : base("The state machine has no current state")
        {
        }
    }

    [Serializable]
    public class TransitionUndefinedException : Exception
    {
        public TransitionUndefinedException(string message) : base(message)
        {
        }
    }
}
