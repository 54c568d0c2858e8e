using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace BelmeZa
{
	/// <summary>
	/// Where ResourcesLoader finds the bundle config (root URL ending with "/V{version}/" and file
	/// name), the app version, and the patterns of bundle keys to fetch (all when empty).
	/// </summary>
	public class AssetBundleSettings : ScriptableObject
	{
		public string m_AssetsBundleRoot;
		public string m_AssetsBundleName;
		public int mAppVersion;
		public List<string> m_IncludedAssetbundles = new List<string>();

		/// <summary>
		/// Null for an empty pattern.
		/// </summary>
		public Regex GetRegexByIndex(int aIndex)
		{
			string lPattern = m_IncludedAssetbundles[aIndex];
			return string.IsNullOrEmpty(lPattern) ? null : new Regex(lPattern);
		}
	}
}
