using UnityEngine;

/// <summary>
/// The engine's cache of downloaded asset bundles, by URL and version.
/// </summary>
public static class Cache
{
    public static bool IsReady
    {
        get { return Caching.ready; }
    }

    /// <summary>
    /// A loader that reads the cached copy of this URL and version, or downloads and caches it.
    /// </summary>
    public static Loader GetLoader(string url, int version)
    {
        return new Loader(WWW.LoadFromCacheOrDownload(url, version));
    }

    public static bool IsVersionCached(string url, int version)
    {
        return Caching.IsVersionCached(url, version);
    }
}
