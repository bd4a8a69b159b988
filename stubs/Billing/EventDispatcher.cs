// Stands in for the iOS Native plug-in's event layer (UnionAssets.FLE: CEvent, EventHandlerFunction,
// DataEventHandlerFunction, EventDispatcher). A plain stand-in: listeners by event name, called in
// the order they were added.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnionAssets.FLE
{
    public delegate void EventHandlerFunction();

    public delegate void DataEventHandlerFunction(CEvent e);

    public class CEvent
    {
        public CEvent(object data)
        {
            this.data = data;
        }

        public object data { get; private set; }
    }

    public class EventDispatcher : MonoBehaviour
    {
        private readonly Dictionary<string, List<Delegate>> listeners = new Dictionary<string, List<Delegate>>();

        public void addEventListener(string eventName, EventHandlerFunction handler)
        {
            Listeners(eventName).Add(handler);
        }

        public void addEventListener(string eventName, DataEventHandlerFunction handler)
        {
            Listeners(eventName).Add(handler);
        }

        public void removeEventListener(string eventName, EventHandlerFunction handler)
        {
            Listeners(eventName).Remove(handler);
        }

        protected void dispatch(string eventName, object data)
        {
            var e = new CEvent(data);
            foreach (var handler in Listeners(eventName).ToArray())
            {
                var plain = handler as EventHandlerFunction;
                if (plain != null)
                {
                    plain();
                }
                else
                {
                    ((DataEventHandlerFunction)handler)(e);
                }
            }
        }

        private List<Delegate> Listeners(string eventName)
        {
            List<Delegate> list;
            if (!listeners.TryGetValue(eventName, out list))
            {
                list = new List<Delegate>();
                listeners.Add(eventName, list);
            }
            return list;
        }
    }
}
