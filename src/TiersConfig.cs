/*
 * Holds one string-to-int map, items; the empty constructor leaves it null.
 */
using System.Collections.Generic;


public class TiersConfig
{
	public Dictionary<string, int> items;
	
	public TiersConfig()
	{
	}
}
