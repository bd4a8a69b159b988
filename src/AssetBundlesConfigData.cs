/*
 * Holds three lists of bundle descriptors: general, localization and scene bundles. All three
 * start empty. Cleanup rebuilds each list so that only the first entry for each Name is kept, with
 * the original order preserved, and then swaps the new list in. Sort then orders each list in
 * place. The two passes are independent, so callers may run either one alone.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Controllers.AssetBundles;

[System.Serializable]
public class AssetBundlesConfigData
{
	public AssetBundlesConfigData()
	{
		LocalizationAssetBundles = new List<LocalizationAssetBundleData>();
		AssetBundles = new List<AssetBundleData>();
		SceneBundles = new List<SceneAssetBundleData>();
	}

	public List<AssetBundleData> AssetBundles { get; set; }
	public List<LocalizationAssetBundleData> LocalizationAssetBundles { get; set; }
	public List<SceneAssetBundleData> SceneBundles { get; set; }

	public void Cleanup()
	{
		var tempList = new List<AssetBundleData>();

		foreach (AssetBundleData assetbundleData in AssetBundles)
		{
			// Each entry is checked against the entries already kept, so [A, B, A] becomes [A, B];
			// this is a linear scan per entry, so the cost grows with the square of the list
			// length.
			if (tempList.Count(assetBundle => assetBundle.Name == assetbundleData.Name) == 0)
				tempList.Add(assetbundleData);
		}

		AssetBundles = tempList;

		var tempSceneList = new List<SceneAssetBundleData>();

		foreach (SceneAssetBundleData assetbundleData in SceneBundles)
		{
			if (tempSceneList.Count(assetBundle => assetBundle.Name == assetbundleData.Name) == 0)
				tempSceneList.Add(assetbundleData);
		}

		SceneBundles = tempSceneList;

		var tempLocalizationList = new List<LocalizationAssetBundleData>();

		foreach (LocalizationAssetBundleData assetbundleData in LocalizationAssetBundles)
		{
			if (tempLocalizationList.Count(assetBundle => assetBundle.Name == assetbundleData.Name) == 0)
				tempLocalizationList.Add(assetbundleData);
		}

		LocalizationAssetBundles = tempLocalizationList;
	}

	public void Sort()
	{
		// List.Sort without a comparer uses the elements' default comparison, so the bundle types
		// must provide one or the call throws InvalidOperationException.
		AssetBundles.Sort();
		LocalizationAssetBundles.Sort();
		SceneBundles.Sort();
	}
}
