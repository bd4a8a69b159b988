/// <summary>
/// The native side's answer for one asset it was asked to cache.
/// </summary>
public class CacheAssetData
{
    public string AssetName { get; set; }

    public string LocalUrl { get; set; }

    public string Error { get; set; }

    public bool HasError { get; set; }
}
