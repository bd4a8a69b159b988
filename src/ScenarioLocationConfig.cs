/*
 * Per-location scenario state that starts not ready, without error and with an empty offer queue,
 * which callers can fill and drain but never replace.
 */
using System.Collections.Generic;
public class ScenarioLocationConfig
{
	public ScenarioLocationConfig()
	{
		ReadyToUse = false;
		ProcessingError = false;
		OffersQueue = new Queue<OfferItem>();
	}

	public string ReportingCategory { get; set; }

	public bool ReadyToUse { get; set;}

	public bool ProcessingError { get; set; }

	public string ScenarioName { get; set; }

	public string[] Scenario { get; set; }

	public Queue<OfferItem> OffersQueue { get; private set; }
}
