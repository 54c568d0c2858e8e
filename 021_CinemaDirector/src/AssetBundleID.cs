/*
 * Serializable wrapper that holds a single asset bundle identifier string.
 */
using UnityEngine;
using System;

[System.Serializable]
public class AssetBundleID
{
	public string m_AssetBundleID;
}
