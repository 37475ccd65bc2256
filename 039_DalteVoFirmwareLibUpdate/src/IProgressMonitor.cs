/*
 * Lets long operations report progress in counted steps. The second SetStepCount overload adds a
 * timeout in milliseconds plus actions for timeout and completion.
 */
using System;

namespace DalteVo.Firmware.LibUpdate
{
    public interface IProgressMonitor
    {
        void ShowMonitor();
        void SetStepCount(int steps);
        void SetStepCount(int steps, int timeoutMs, Action timeoutReached, Action progressDone);
        void Step(string text,int offset = -1);
        void StartStep(string text);
        void FinishedStep();
        void Done();

        string LastStepText { get; }
    }
}
