/*
 * Closable overlay panel that exposes a Closed event.
 */
using System;

namespace BelnoRo.Core
{
    public interface IOverlayPanel
    {
        event Action<object, EventArgs> Closed;

        void Close();
    }
}
