/*
 * Holds a regex string and an asset bundle type together as one serializable record.
 */
using BelmeZa.Core;
using ObreVik;
using System;
using UnityEngine;
using Vuforia;

using Object = UnityEngine.Object;

[System.Serializable]
public class AssetBundleInfo
{
	public string regexValue;

	public EAssetBundleType assetBundleType;
}
