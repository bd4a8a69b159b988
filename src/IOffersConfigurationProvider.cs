/// <summary>
/// The offer configuration as OffersProvider reads it: each location's scenarios, the offer pool
/// and each offer's data, price flows, tiers, price localizations and the locale, all as JSON.
/// </summary>
public interface IOffersConfigurationProvider
{
    string GetOD_LC(string location);

    string GetOffersPool();

    string GetOfferData(string offerId);

    string GetPriceFlows();

    string GetTiersConfig();

    string GetPriceLocalizations();

    string GetLocale();
}
