/*
 * Fills version labels once in Start: the app version, an empty build line and, only when asset
 * bundles are active and the resources loader exists, the bundle version.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

[AddComponentMenu("GameVersionOverlay Screen", 80)]
public class GameVersionOverlay : UIScreen
{
	#region mebers
	public TextMeshProUGUI m_VersionText;
	public TextMeshProUGUI m_BuildText;
	public TextMeshProUGUI m_AssetBundleVersion;

	private const string VERSION_FORMAT = "version: {0}";
	#endregion

	private void Start()
	{
		SetBuildType();
		UpdateVersionDisplay();

		if(MonoSingleton<AssetBundleManager>.Instance.AssetBundleActive && MonoSingleton<ResourcesLoader>.IsInstantiated )
		{
			SetBundleVersion = MonoSingleton<ResourcesLoader>.Instance.AssetBundleVersion;
		}
	}

	/// <summary>
	/// Write-only; sets the label to "AssetBundleVersion: " followed by the number, so 7 shows
	/// "AssetBundleVersion: 7".
	/// </summary>
	public int SetBundleVersion
	{
		set
		{
			m_AssetBundleVersion.text = "AssetBundleVersion: " + value;    
		}
	}

	private void SetBuildType()
	{
		m_BuildText.text = string.Empty;
	}

	private void UpdateVersionDisplay()
	{
		m_VersionText.text = string.Format(VERSION_FORMAT, ApplicationManager.VersionData.CompleteVersion);
	}
}
