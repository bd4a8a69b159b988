using System.Globalization;

namespace Offers
{
    /// <summary>
    /// Plays the provider's rewarded video from the popup's button. A video watched to the end
    /// grants the context's Reward or, without one, its Multiplier times the coins context (the
    /// gift or the stake the location was entered with); LabelText shows that amount.
    /// </summary>
    public class RewardedVideoAdAction : AdAction
    {
        private readonly long reward;

        public RewardedVideoAdAction(ActionData data, UIElement[] elements, IAdProvider provider, long coinsContext)
            : base(data, elements, provider)
        {
            string rewardText = GetContextValue("Reward");
            if (rewardText != null)
            {
                reward = long.Parse(rewardText, CultureInfo.InvariantCulture);
            }
            else
            {
                string multiplierText = GetContextValue("Multiplier");
                float multiplier = multiplierText != null ? float.Parse(multiplierText, CultureInfo.InvariantCulture) : 1f;
                reward = (long)(multiplier * coinsContext);
            }
            InitializeButton("ButtonId", Watch);
            string labelText = GetContextValue("LabelText");
            if (labelText != null)
            {
                InitializeLabel("LabelId", string.Format(labelText, reward));
            }
        }

        public override void Dispose()
        {
            base.Dispose();
            provider.CloseRewardedVideo -= Provider_CloseRewardedVideo;
        }

        private void Watch()
        {
            provider.CloseRewardedVideo += Provider_CloseRewardedVideo;
            provider.ShowRewardedVideo();
        }

        /// <summary>
        /// The providers raise the close once the video has run (Vungle and Chartboost report no
        /// more than that), so a closed video counts as watched and earns its reward.
        /// </summary>
        private void Provider_CloseRewardedVideo(object sender, AdClosedEventArgs e)
        {
            provider.CloseRewardedVideo -= Provider_CloseRewardedVideo;
            AddCoins(reward);
            OnProcessed(new OfferActionEventArgs((int)reward, 1, 1));
        }
    }
}
