namespace Slots.GameFlow
{
    /// <summary>
    /// A scene by name, with its container bundle and its ';'-separated list of further bundles.
    /// </summary>
    public class Scene
    {
        private AssetBundleList assetBundleList;

        public string Name { get; set; }

        public string AssetBundleContainer { get; set; }

        public string AssetBundles { get; set; }

        public bool SkipParentAssetBundles { get; set; }

        public void Initialize(AssetBundleList parentList)
        {
            assetBundleList = new AssetBundleList(AssetBundles, SkipParentAssetBundles, parentList);
        }

        public string[] GetAllAssetBundles()
        {
            return assetBundleList.GetAll();
        }
    }
}
