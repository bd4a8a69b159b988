/*
 * Holds offer data keyed by string, starting with an empty dictionary rather than null.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffersConfig
{
    public Dictionary<string, OfferData> items;

    public OffersConfig()
    {
        items = new Dictionary<string, OfferData>();
    }
}
