/*
 * Price flow settings keyed by string name, each giving a first offer, an expiration, down and up
 * steps, and a special factor.
 */
using System.Collections.Generic;

public class PriceFlow
{
	public PriceFlow()
	{
	}

	public string firstOffer { get; set; }

	public int expiration { get; set; }

	public int downStep { get; set; }

	public int upStep { get; set; }

	public float specialFactor { get; set; }
}

public class PriceFlowsConfig
{
	public Dictionary<string, PriceFlow> flows;

	public PriceFlowsConfig()
	{
	}
}
