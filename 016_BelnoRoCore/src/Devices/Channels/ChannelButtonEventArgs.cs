using System;

namespace BelnoRo.Core.Devices.Channels
{
    /// <summary>
    /// Immutable event data: the button and its new state are fixed at construction.
    /// </summary>
    public class ChannelButtonEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the button which triggered this event.
        /// </summary>
        public ChannelButtons Button => _button;

        /// <summary>
        /// Gets a value indicating the new button state
        /// </summary>
        public bool Pressed => _pressed;

        public ChannelButtonEventArgs(ChannelButtons button, bool pressed)
        {
            _button = button;
            _pressed = pressed;
        }

        private readonly ChannelButtons _button;
        private readonly bool _pressed;
    }
}
