// Stand-in for the statemap runtime library (State Machine Compiler): the context that holds the
// current state, the stack of pushed states and the transition running, and reports each change.
using System;
using System.Collections;

namespace statemap
{
    [Serializable]
    public abstract class FSMContext
    {
        [NonSerialized] protected string name_;
        [NonSerialized] protected string transition_;
        [NonSerialized] protected State state_;
        [NonSerialized] protected State previousState_;
        [NonSerialized] protected Stack stateStack_;

        protected FSMContext(State initState)
        {
            name_ = "FSMContext";
            transition_ = "";
            state_ = initState;
        }

        protected FSMContext() : this(null)
        {
        }

        [field: NonSerialized]
        public event StateChangeEventHandler StateChange;

        public abstract void EnterStartState();

        public string GetTransition()
        {
            return transition_;
        }

        /// <summary>
        /// Replaces the current state; the stack stays as it is.
        /// </summary>
        public void SetState(State state)
        {
            previousState_ = state_ ?? previousState_;
            state_ = state;
            OnStateChange("SET");
        }

        /// <summary>
        /// Leaves the context without a state while an action runs, so that an event sent from the
        /// action finds no state.
        /// </summary>
        public void ClearState()
        {
            previousState_ = state_;
            state_ = null;
        }

        /// <summary>
        /// Puts the current state on the stack and makes the given one current.
        /// </summary>
        public void PushState(State state)
        {
            if (state_ != null)
            {
                if (stateStack_ == null)
                    stateStack_ = new Stack();
                stateStack_.Push(state_);
            }

            previousState_ = state_;
            state_ = state;
            OnStateChange("PUSH");
        }

        /// <summary>
        /// Makes the state on top of the stack current again; an empty stack throws.
        /// </summary>
        public void PopState()
        {
            if (stateStack_ == null || stateStack_.Count == 0)
                throw new InvalidOperationException("Popping an empty state stack in " + name_);

            previousState_ = state_;
            state_ = (State)stateStack_.Pop();
            OnStateChange("POP");
        }

        private void OnStateChange(string transitionType)
        {
            if (state_ != null)
                StateChange?.Invoke(this, new StateChangeEventArgs(name_, transitionType, previousState_, state_));
        }
    }
}
