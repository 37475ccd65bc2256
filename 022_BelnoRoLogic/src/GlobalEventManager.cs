/*
 * Keeps one process-wide table that maps ActionEvents values to multicast EventHandler delegates,
 * so code can subscribe to and raise application actions without holding references to each other.
 * RegisterCallback combines the delegates for each action. The Unregister methods detach one
 * handler, all handlers of one action, or every entry. Invoke calls whatever is attached to the
 * action synchronously on the caller's thread.
 */
using System;
using System.Collections.Generic;

namespace BelnoRo.Logic
{
    /// <summary>
    /// Event arguments that carry a reset event
    /// </summary>
    public class ResetEventArgs : EventArgs
    {
        public ResetEventArgs(ResetEvent resetEvent)
        {
            Event = resetEvent;
        }

        public ResetEvent Event { get; private set; }
    }

    /// <summary>
    /// Holds application wide callbacks per action and invokes them
    /// </summary>
    public static class GlobalEventManager
    {
        private static Dictionary<ActionEvents, EventHandler<EventArgs>> _callbacks =
            new Dictionary<ActionEvents, EventHandler<EventArgs>>();

        public static void RegisterCallback(ActionEvents action, EventHandler<EventArgs> callback)
        {
            if (!_callbacks.ContainsKey(action))
            {
                _callbacks.Add(action, callback);
                return;
            }

            // Delegate combination appends, so registering the same handler twice makes it run
            // twice per Invoke and it needs two unregisters.
            _callbacks[action] += callback;
        }

        public static void UnregisterCallback(ActionEvents action, EventHandler<EventArgs> callback)
        {
            if (_callbacks.ContainsKey(action))
                _callbacks[action] -= callback;
        }

        public static void UnregisterAllCallbacks()
        {
            _callbacks.Clear();
        }

        public static void UnregisterAllCallbacks(ActionEvents action)
        {
            // The key stays with a null delegate, so a later RegisterCallback takes the += path,
            // and adding to null yields just the new handler.
            if (_callbacks.ContainsKey(action))
                _callbacks[action] = null;
        }

        public static void Invoke(ActionEvents action, object sender)
        {
            Invoke(action, sender, EventArgs.Empty);
        }

        public static void Invoke(ActionEvents action, object sender, EventArgs args)
        {
            EventHandler<EventArgs> handler;
            // The null check covers actions cleared by UnregisterAllCallbacks(action) or emptied
            // by removing their last handler.
            if (_callbacks.TryGetValue(action, out handler) && handler != null)
                handler.Invoke(sender, args);
        }
    }
}
