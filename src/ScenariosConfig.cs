/*
 * Maps each ScenarioLocation to its raw location config, starting from an empty dictionary.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
public class ScenariosConfig
{
	public Dictionary<ScenarioLocation, RawLocationConfig> entryPoints;

	public ScenariosConfig()
	{
		entryPoints = new Dictionary<ScenarioLocation, RawLocationConfig>();
	}
}
