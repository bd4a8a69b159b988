/*
 * Carries five configuration strings, for locale, offers, price flows, scenarios and tiers, as
 * settable properties with no logic.
 */
namespace Offers
{
    public class OffersConfiguration
    {
        public OffersConfiguration()
        {
        }

        public string LocaleConfig { get; set; }

        public string OffersConfig { get; set; }

        public string PriceFlows { get; set; }

        public string ScenariosConfig { get; set; }

        public string TiersConfig { get; set; }
    }
}
