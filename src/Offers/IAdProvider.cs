using System;

namespace Offers
{
    /// <summary>
    /// An ad network as the offers see it: whether it can run here, whether an ad of each kind is
    /// ready, showing one, and the close events that report how it ended.
    /// </summary>
    public interface IAdProvider
    {
        event EventHandler<AdClosedEventArgs> CloseInterstitial;

        event EventHandler<AdClosedEventArgs> CloseRewardedVideo;

        bool IsSupported { get; }

        bool CanShowInterstitial();

        bool CanShowRewardedVideo();

        void Initialize();

        void ShowInterstitial();

        void ShowRewardedVideo();
    }
}
