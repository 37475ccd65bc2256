using System;

namespace BelnoRo.Logic.StateMachine
{
  /// <summary>
  /// State change event argument class.
  /// </summary>
  public class FsmGuiStateChangedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FsmGuiStateChangedEventArgs" /> class.
    /// </summary>
    /// <param name="newState">The new state.</param>
    public FsmGuiStateChangedEventArgs(GuiBatteryState newState)
      : this(newState, false, false)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="FsmGuiStateChangedEventArgs" /> class.
    /// </summary>
    /// <param name="newState">The new state.</param>
    /// <param name="temporary">if set to <c>true</c> is it a temporary state and should be changed after sometime to something else.</param>
    /// <param name="forceUpdate">Force update of the same state.</param>
    public FsmGuiStateChangedEventArgs(GuiBatteryState newState, bool temporary, bool forceUpdate)
    {
      // Immutable after construction, so one instance can be raised to several handlers without
      // one altering what the next sees.
      NewState = newState;
      // Only a flag for the receiver; nothing here schedules the later change away from a
      // temporary state.
      Temporary = temporary;
      // Lets the sender ask for a repaint even when the new state equals the current one.
      ForceUpdate = forceUpdate;
    }

    /// <summary>
    /// Gets the new state.
    /// </summary>
    /// <value>The new state.</value>
    public GuiBatteryState NewState { get; }

    /// <summary>
    /// Gets a value indicating whether the state is temporary, <c>true</c> if temporary.
    /// </summary>
    /// <value><c>true</c> if temporary; otherwise, <c>false</c>.</value>
    public bool Temporary { get; }

    /// <summary>
    /// Gets a value indicating whether [force update].
    /// </summary>
    /// <value><c>true</c> if [force update]; otherwise, <c>false</c>.</value>
    public bool ForceUpdate { get; }
  }
}
