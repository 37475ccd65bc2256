/*
 * Carries the previous and new delta values to event handlers; both are fixed at construction and
 * read-only afterwards.
 */
using System;

namespace BelnoRo.Logic.Measurement 
{
    public sealed class DeltaUpdatedEventArgs : EventArgs
    {		
		public DeltaUpdatedEventArgs(double oldDeltaVT, double newDeltaVT)
		{
            this.OldDeltaVT = oldDeltaVT;
            this.NewDeltaVT = newDeltaVT;
        }

        public double OldDeltaVT { get; }

        public double NewDeltaVT { get; }
    }
}
