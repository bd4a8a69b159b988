/*
 * Adds a SceneName string to the base bundle descriptor.
 */
using System;

namespace Assets.Scripts.Controllers.AssetBundles
{
	[Serializable]
	public class SceneAssetBundleData : AssetBundleData
	{
		public string SceneName { get; set; }
	}
}
