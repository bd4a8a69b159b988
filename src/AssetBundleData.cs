/*
 * Serializable record of one asset bundle: its name, path, root path, version and contained asset
 * names. Instances sort by name, and the download URL is built from the configured server address
 * plus Path.
 */
using System;
using UnityEngine;

[Serializable]
public class AssetBundleData : IComparable
{
    private string url;

    public AssetBundleData()
    {
    }

    public AssetBundleData(string url)
    {
        this.url = url;
    }

    public string[] IncludeAssets { get; set; }

    public string Name { get; set; }

    public string Path { get; set; }

    public string RootPath { get; set; }

    public int Version { get; set; }

    /// <summary>
    /// Compares Name ordinally. Anything that is not an AssetBundleData, null included, returns 1,
    /// so this instance sorts after it.
    /// </summary>
    public int CompareTo(object obj)
    {
        var o = obj as AssetBundleData;

        if (o != null)
        {
            return String.Compare(Name, o.Name, StringComparison.Ordinal);
        }
        return 1;
    }


    public virtual string GetBundlePath()
    {
        return Path;
    }


    public string GetUrl()
    {
        if (url == null)
        {
            url = Configuration.Instance.assetBundlesServer + Path;
        }

        return url;
    }


    public override string ToString()
    {
        return string.Format("{0} (path: {1}, version: {3}) Assets: {2}", Name, GetBundlePath(),
            string.Join(", ", IncludeAssets), Version);
    }
}
