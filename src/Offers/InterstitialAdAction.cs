/*
 * An interstitial ad with no popup UI. Show plays the ad. When the ad closes, a click counts as
 * both user action and conversion, and no click counts as neither.
 */
namespace Offers
{
public class InterstitialAdAction : AdAction
{
	public InterstitialAdAction(IAdProvider provider) : base(null, null, provider)
	{
	}

	public override void Dispose()
	{
		base.Dispose();
		provider.CloseInterstitial -= Provider_CloseInterstitial;
	}

	public override void Show()
	{
		provider.CloseInterstitial += Provider_CloseInterstitial;
		provider.ShowInterstitial();
	}

	private void Provider_CloseInterstitial(object sender, AdClosedEventArgs e)
	{
		int num = FormatUtility.ToInt(e.WasClick);
		OnProcessed(new OfferActionEventArgs((ProductInfo)null, num, num));
	}
}
}
