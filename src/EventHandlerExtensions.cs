/*
 * Raises a generic EventHandler only when it has subscribers, so raising an event nobody listens
 * to does nothing.
 */
using System;

public static class EventHandlerExtensions
{
    public static void SafeInvoke<T>(this EventHandler<T> handler, object sender, T e) where T : EventArgs
    {
        if (handler != null)
        {
            handler(sender, e);
        }
    }
}
