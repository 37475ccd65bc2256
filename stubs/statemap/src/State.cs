// Stand-in for the statemap runtime library (State Machine Compiler): the base of every generated
// state, with the name and id that the generated context serializes and logs.
using System;

namespace statemap
{
    [Serializable]
    public abstract class State
    {
        protected State(string name, int id)
        {
            Name = name;
            Id = id;
        }

        public string Name { get; }

        public int Id { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
