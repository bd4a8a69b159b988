/*
 * Indexes AssetBundlesConfigData for lookups by bundle name and by asset path. Scene bundles are
 * registered by name only. Every asset that a regular or localization bundle includes gets its
 * path, without extension and normalized, mapped to its bundle, and that bundle is also registered
 * by name. Path lookups test prefixes against the path list sorted in descending order. Callers
 * can also push a language into the localization bundles and register extra bundles keyed by URL.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Assets.Scripts.Controllers.AssetBundles.Entities
{
    public class AssetBundlesMap
    {
        private readonly Dictionary<string, AssetBundleData> assetBundlesByName;
        private readonly Dictionary<string, AssetBundleData> assetBundlesByPath;
        private readonly char[] trimChars = new[] { '\\' };
        /// <summary>
        /// Sorted in descending order at the end of the constructor. A path that extends another
        /// sorts after it in this order, so "ui\\icons" is tested before "ui" and the deeper match
        /// wins.
        /// </summary>
        private readonly List<string> assetBundlesPathList;
        private List<AssetBundleData> assetBundlesSearchList;

        public AssetBundlesMap(AssetBundlesConfigData configData)
        {
            assetBundlesByName = new Dictionary<string, AssetBundleData>();
            assetBundlesByPath = new Dictionary<string, AssetBundleData>();
            assetBundlesPathList = new List<string>();

            foreach (var sceneAssetBundleData in configData.SceneBundles)
            {
                // Dictionary.Add throws ArgumentException if two scene bundles share a name.
                assetBundlesByName.Add(sceneAssetBundleData.Name, sceneAssetBundleData);
            }

            foreach (var bundle in configData.AssetBundles)
            {
                foreach (var includedAsset in bundle.IncludeAssets)
                {
                    AddBundleToMap(includedAsset, bundle);
                }
            }

            foreach (var bundle in configData.LocalizationAssetBundles)
            {
                foreach (var includedAsset in bundle.IncludeAssets)
                {
                    AddBundleToMap(includedAsset, bundle);
                }
            }

            assetBundlesPathList = assetBundlesPathList.OrderByDescending(ab => ab).ToList();
        }

        public AssetBundleData FindBundleByName(string bundleName)
        {
            AssetBundleData result;

            // Unknown names are logged and then throw, so callers must pass configured names or
            // names returned by CreateAssetBundleDataByUrl.
            if (!assetBundlesByName.TryGetValue(bundleName, out result))
            {
                Logger.LogErrorFormat("Asset bundle {0} was not found in configuration.", "ASSET_BUNDLES", bundleName);
                throw new System.InvalidOperationException("Asset bundle " + bundleName + " was not found.");
            }

            return result;
        }

        public AssetBundleData FindBundleByPath(string assetPath, out string relativeAssetPath)
        {
            var normalizedPath = NormalizePath(assetPath);
            string foundPath = null;

            // The first prefix match wins. For example, with paths "ui" and "ui\\icons", the asset
            // "UI/Icons/star.png" normalizes to "ui\\icons\\star.png", matches "ui\\icons", and
            // returns the relative path "star.png". Note that the asset path keeps its extension.
            foreach (var s in assetBundlesPathList)
            {
                if (normalizedPath.StartsWith(s))
                {
                    foundPath = s;
                    break;
                }
            }

            if (foundPath == null)
            {
                relativeAssetPath = null;
                Logger.LogErrorFormat("Could not find corresponding asset bundle for asset: {0}", "ASSET_BUNDLES", assetPath);
                return null;
            }

            // An exact match returns the whole normalized path as the relative path, not an empty
            // string.
            if (normalizedPath.Equals(foundPath))
            {
                relativeAssetPath = foundPath;
            }
            else
            {
                relativeAssetPath = normalizedPath.Substring(foundPath.Length).Trim(trimChars);
            }

            return assetBundlesByPath[foundPath];
        }

        public void SetLanguage(Language language)
        {
            foreach (var keyValuePair in assetBundlesByName)
            {
                // Only localization bundles registered by name receive the language, as the enum's
                // name string.
                var locAssetBundle = keyValuePair.Value as LocalizationAssetBundleData;
                if (locAssetBundle != null)
                {
                    locAssetBundle.SetLanguage(language.ToString());
                }
            }
        }

        private void AddBundleToMap(string path, AssetBundleData assetBundleData)
        {
            // The extension is stripped before normalizing, so "Sprites/Icon.png" and
            // "Sprites/Icon" share a key, and the first bundle to claim a path keeps it.
            if (Path.HasExtension(path))
            {
                path = Path.ChangeExtension(path, null);
            }

            var normalizedPath = NormalizePath(path);

            if (!assetBundlesByPath.ContainsKey(normalizedPath))
            {
                assetBundlesByPath[normalizedPath] = assetBundleData;
                assetBundlesPathList.Add(normalizedPath);
            }

            // Each bundle may own many paths; only another bundle of the same name throws.
            AssetBundleData namedBundle;
            if (assetBundlesByName.TryGetValue(assetBundleData.Name, out namedBundle) && namedBundle != assetBundleData)
            {
                Logger.LogErrorFormat("There're multiple asset bundles with the same name: {0}", "ASSET_BUNDLES", assetBundleData.Name);
                throw new System.InvalidOperationException("There're multiple asset bundles with the same name: " + assetBundleData.Name);
            }

            // This is how regular and localization bundles become findable by name, since the
            // constructor adds scene bundles only.
            assetBundlesByName[assetBundleData.Name] = assetBundleData;
        }

        private string NormalizePath(string sourcePath)
        {
            return sourcePath.ToLowerInvariant().Replace('/', '\\').Trim().Trim(trimChars);
        }

        public string CreateAssetBundleDataByUrl(string url, int version)
        {
            AssetBundleData assetBundleData;

            // The URL serves as both name and key. If an entry already exists it is returned
            // unchanged and the new version is ignored.
            if (!assetBundlesByName.TryGetValue(url, out assetBundleData))
            {
                assetBundleData = new AssetBundleData(url)
                {
                    Name = url,
                    Version = version
                };

                assetBundlesByName[assetBundleData.Name] = assetBundleData;
            }

            return assetBundleData.Name;
        }
    }
}
