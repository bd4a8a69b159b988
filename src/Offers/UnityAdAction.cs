using UnityEngine;

namespace Offers
{
    /// <summary>
    /// The "Ad" action: shows the splash of the synced game on the popup's texture; OK launches
    /// that game through the bridge and ends the offer as converted.
    /// </summary>
    public class UnityAdAction : OfferPopupAction
    {
        public UnityAdAction(ActionData data, UIElement[] elements) : base(data, elements)
        {
            InitializeButton("ButtonId", Launch);
        }

        public override void Show()
        {
            base.Show();
            GameObject textureObject = GetGameObjectFromContext("TextureId");
            SyncGameInfo syncInfo = BaseGenericSingleton<RaldanoBridge>.Instance.LastSyncInfo;
            if (textureObject != null && syncInfo != null)
            {
                textureObject.GetComponent<UITexture>().mainTexture = syncInfo.splashTexture;
            }
        }

        private void Launch()
        {
            // The next sync is preloaded when the player comes back from the launched game.
            BaseGenericSingleton<RaldanoBridge>.Instance.LaunchSync(true);
            OnProcessed(new OfferActionEventArgs((ProductInfo)null, 1, 1));
        }
    }
}
