/*
 * Unprocessed location data: scenarios and offer categories as jagged string arrays keyed by name.
 */
using System.Collections.Generic;
public class RawLocationConfig
{
	public Dictionary<string, string[][]> scenarios;

	public Dictionary<string, Dictionary<string, string[][]>> offersCategories;
	
	public RawLocationConfig()
	{
	}
}
