/*
 * Forwards cat, act, ev and val to RaldanoBridge.SendOfferEvent; if that throws, the error is
 * reported through RaldanoBridge.SendEvent and logged rather than propagated.
 */
using System;
using UnityEngine;

public class GA_Handler
{
    public GA_Handler()
    {
    }

    public static void RecordExp(string cat, string act, string ev, int val)
    {
        try
        {
            RaldanoBridge.SendOfferEvent(cat, act, ev, val);
        }
        catch (System.Exception exc)
        {
            RaldanoBridge.SendEvent(string.Format("RecordExp{0}", exc.Message), 0);
            Logger.LogErrorFormat("FAILURE: RecordExp error: {0}", "GA_HANDLER", exc.Message);
        }
    }
}
