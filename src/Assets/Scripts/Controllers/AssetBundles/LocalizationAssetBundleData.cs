/*
 * A bundle descriptor whose Path is a format template with the language inserted at {0}.
 * SetLanguage must run before GetBundlePath, which throws until a non-empty localized path has
 * been built.
 */
using System;

namespace Assets.Scripts.Controllers.AssetBundles
{
	[Serializable]
	public class LocalizationAssetBundleData : AssetBundleData
	{
		private string localizedAssetPath;
		public string Languages { get; set; }

		public string CurrentLanguage { get; private set; }

		public void SetLanguage(string language)
		{
			CurrentLanguage = language;
			// With Path "loc_{0}" and language "en", the bundle path becomes "loc_en".
			localizedAssetPath = string.Format(Path, language);
		}

		public override string GetBundlePath()
		{
			if (string.IsNullOrEmpty(localizedAssetPath))
			{
				throw new InvalidOperationException("Current language is not set to localization asset bundle");
			}

			return localizedAssetPath;
		}

		public bool IsSupportLanguage(string language)
		{
			// Languages is one string, so this is a substring test: "en" passes against "en,de". A
			// null Languages throws.
			return Languages.Contains(language);
		}
	}
}
