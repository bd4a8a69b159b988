namespace Offers
{
    /// <summary>
    /// Where an offer popup's prefab lives: its name inside the asset bundle at the URL, and the
    /// bundle version that is cached.
    /// </summary>
    public class PrefabData
    {
        public string prefabName;

        public string aseetBundleUrl;

        public int aseetBundleVersion;
    }
}
