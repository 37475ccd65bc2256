// Stands in for the client of the release service, which tells whether a newer version of the
// program is required or offered; with no such server to reach it always answers "unknown".
using System;
using BelnoRo.Core;

namespace BelnoRo.Logic.Services
{
    /// <summary>
    /// What the release service tells about the running version: whether an update is required
    /// or offered, with its note and download link.
    /// </summary>
    public interface IReleaseInformation
    {
        bool ForceUpdate { get; }
        bool OptionalUpdate { get; }
        IReleaseAnnotation ReleaseAnnotation { get; }
        IStableInformation StableInformation { get; }
    }

    public interface IReleaseAnnotation
    {
        string Comment { get; }
        Uri URL { get; }
    }

    public interface IStableInformation
    {
        bool ForceUpdate { get; }
    }

    /// <summary>
    /// Asks the release service about this version and hands the answer to the callback. No
    /// release service can be reached from this installation, so the answer is always "unknown"
    /// (null), as on a machine that is offline.
    /// </summary>
    public static class ReleaseInfo
    {
        public static void Initialize(Action<IReleaseInformation> releaseInformation)
        {
            Utils.StartGlobalThread(() => releaseInformation?.Invoke(null), "Release information", true, System.Threading.ApartmentState.MTA);
        }
    }
}
