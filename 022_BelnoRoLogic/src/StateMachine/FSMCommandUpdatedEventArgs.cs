using System;

namespace BelnoRo.Logic.StateMachine
{
  /// <summary>
  /// Event arguments for command change event.
  /// </summary>
  public class FsmCommandUpdatedEventArgs : EventArgs
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="FsmCommandUpdatedEventArgs" /> class.
    /// </summary>
    /// <param name="allowedCommands">The allowed commands.</param>
    public FsmCommandUpdatedEventArgs(JalmetecCommands allowedCommands)
    {
      // Stored as given; no check is done here, so whatever set of commands the sender built
      // reaches the GUI unchanged.
      AllowedCommands = allowedCommands;
    }

    /// <summary>
    /// Gets the allowed commands for GUI.
    /// </summary>
    /// <value>The allowed commands.</value>
    public JalmetecCommands AllowedCommands { get; }
  }
}
