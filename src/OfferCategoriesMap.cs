/*
 * Maps category names to fixed integer codes, monetization 0, ad 1 and social 2, filled when the
 * map is constructed.
 */
using System.Collections.Generic;
using UnityEngine;

public class OfferCategoriesMap
{
    public Dictionary<string, int> map = new Dictionary<string, int>();

    public OfferCategoriesMap()
    {
        map.Add("monetization", 0);
        map.Add("ad", 1);
        map.Add("social", 2);
    }
}
