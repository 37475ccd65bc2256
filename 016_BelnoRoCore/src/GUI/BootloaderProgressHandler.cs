/*
 * Allows only one bootloader update at a time through a process-wide semaphore with one slot, and
 * forwards progress steps to an optional progress monitor. A caller claims the slot with
 * TryClaimInstance before creating a handler. ProgressMonitorClosed frees the slot, and Done calls
 * it directly when there is no monitor. Monitor failures are logged, not thrown.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using BelnoRo.Core.Logging;
using BelnoRo.Core.Measurements;

namespace BelnoRo.Core.GUI
{
  [SuppressMessage("ReSharper", "UnusedMember.Global")]
  public sealed class BootloaderProgressHandler
  {
    private static readonly SemaphoreSlim SingleInstance = new SemaphoreSlim(1,1);

    private readonly ILogger _logger;
    private readonly IProgressMonitor _progressMonitor;

    /// <summary>
    /// Does not block: returns false at once if another update already holds the slot.
    /// </summary>
    public static bool TryClaimInstance() => SingleInstance.Wait(0);

    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    public static void ProgressMonitorClosed()
    {
      try
      {
        // Releasing when the slot is already free throws SemaphoreFullException, for example on a
        // second close for the same update. The user is then asked to reconnect the device.
        SingleInstance.Release();
      }
      catch (SemaphoreFullException)
      {
        UserInteractions.TrySendMessage(MessageType.Warning,
          "An error occurred during the device update, please disconnect and reconnect the device.", "Update Finished", true);
      }
    }

    public BootloaderProgressHandler(ILogger logger, IProgressMonitor progressMonitor, int stepCount)
    {
      _logger = logger;
      _progressMonitor = progressMonitor;
      _progressMonitor?.SetStepCount(stepCount);
    }

    public void Step(string message)
    {
      try
      {
        _progressMonitor?.Step(message, -1);
      }
      catch (Exception ex)
      {
        _logger.Log(Source.BootloaderCommunication, ex);
      }
    }

    public void Done()
    {
      try
      {
        // When a monitor is present, the slot is not released here.
        if (_progressMonitor != null)
          _progressMonitor.Done();
        else
          ProgressMonitorClosed();
      }
      catch (Exception ex)
      {
        _logger.Log(Source.BootloaderCommunication, ex);
      }

    }
  }
}
