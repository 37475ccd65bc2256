/*
 * Wraps a JalmetecFsmCommands flag mask and exposes each permitted command as a boolean read from
 * that mask.
 */
using System;

namespace BelnoRo.Logic.StateMachine
{
    [Serializable]
    public class JalmetecCommands : IJalmetecCommands
    {
        private JalmetecFsmCommands _allowedCommands;

        /// <summary>
        /// Leaves the mask at the enum's default value until AllowedCommands is set.
        /// </summary>
        public JalmetecCommands()
        {
        }

        public JalmetecCommands(JalmetecFsmCommands commands)
        {
            _allowedCommands = commands;
        }

        /// <summary>
        /// Each Can property tests one flag with HasFlag, so a combined mask can make several true
        /// at once.
        /// </summary>
        public bool CanStartAnalysis { get { return _allowedCommands.HasFlag(JalmetecFsmCommands.CanStartAnalysis); } }

        public bool CanStartRecovery { get { return _allowedCommands.HasFlag(JalmetecFsmCommands.CanStartRecovery); } }

        public bool CanStartBlockingAction { get { return _allowedCommands.HasFlag(JalmetecFsmCommands.CanStartBlockingAction); } }

        public bool CanStartQuickTest { get { return _allowedCommands.HasFlag(JalmetecFsmCommands.CanStartQuickTest); } }

        public bool CanStop { get { return _allowedCommands.HasFlag(JalmetecFsmCommands.CanStop); } }

        /// <summary>
        /// The setter replaces the whole mask rather than adding to it.
        /// </summary>
        public JalmetecFsmCommands AllowedCommands { get { return _allowedCommands; } set { _allowedCommands = value; } }
    }
}
