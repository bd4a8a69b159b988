// Stands in for NGUI (EventDelegate): the plainest working stand-in.
using System.Collections.Generic;

public class EventDelegate
{
    public delegate void Callback();

    private readonly Callback callback;

    public EventDelegate(Callback call)
    {
        callback = call;
    }

    /// <summary>
    /// The list then holds only this callback.
    /// </summary>
    public static void Set(List<EventDelegate> list, Callback callback)
    {
        list.Clear();
        list.Add(new EventDelegate(callback));
    }

    /// <summary>
    /// Calls each delegate the list holds when the call starts, in order.
    /// </summary>
    public static void Execute(List<EventDelegate> list)
    {
        foreach (var eventDelegate in list.ToArray())
            eventDelegate.callback();
    }
}
