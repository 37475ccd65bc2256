/*
 * Overlay that shows stepwise progress. SetStepCount sets the total, optionally with a timeout and
 * callbacks; Step, or StartStep followed by FinishedStep, advances it; and Done ends it.
 */
using System;

namespace BelnoRo.Core
{
    public interface IProgressMonitor : IOverlayPanel
    {
        string LastStepText { get; }
        bool UserCanceld { get; }

        void ShowMonitor();
        void SetMarqueeStyle(bool enable);
        void SetStepCount(int steps);
        void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone);
        void Step(string text, int offset = -1);
        void StartStep(string text);
        void FinishedStep();
        void Done();
    }
}
