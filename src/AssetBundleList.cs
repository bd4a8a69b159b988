/*
 * Holds a semicolon-separated list of asset bundle names, optionally chained to a parent list, and
 * flattens the chain into one array without duplicates. Parent names come first, and a name keeps
 * the position of its first occurrence.
 */
using System;
using System.Collections.Generic;

public class AssetBundleList
{
    private static readonly char[] splitChar = new char[] { ';' };
    public string[] ConfiguredAssetBundles { get; private set; }

    public AssetBundleList ParentList { get; private set; }

    public bool SkipParentList { get; private set; }

    public AssetBundleList(string configuredAssetBundles, bool skipParentList, AssetBundleList parentList)
    {
        ConfiguredAssetBundles = ExtractAssetBundleNames(configuredAssetBundles);
        SkipParentList = skipParentList;
        ParentList = parentList;
    }

    public string[] GetAll()
    {
        // Recurses up the chain unless SkipParentList is set. For example, a parent "a;b" and a
        // child "b;c" give a, b, c.
        var parentList = (ParentList != null && !SkipParentList) ? ParentList.GetAll() : new string[] { };
        var retVal = new List<string>(parentList.Length + ConfiguredAssetBundles.Length);
        var unique = new HashSet<string>();
        
        foreach (var assetBundle in parentList)
        {
            if (unique.Add(assetBundle))
            {
                retVal.Add(assetBundle);
            }
        }
        foreach (var assetBundle in ConfiguredAssetBundles)
        {
            if (unique.Add(assetBundle))
            {
                retVal.Add(assetBundle);
            }
        }
        
        return retVal.ToArray();
    }

    private static string[] ExtractAssetBundleNames(string attributeValue)
    {
        // Trim applies to the whole string only, so "a; b" yields "a" and " b". Empty entries such
        // as the one in "a;;b" are dropped.
        return string.IsNullOrEmpty(attributeValue)
                   ? new string[] { }
                   : attributeValue.Trim().Split(splitChar, StringSplitOptions.RemoveEmptyEntries);
    }
}
