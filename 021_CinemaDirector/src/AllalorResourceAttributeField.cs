using System;
using UnityEngine;

/// <summary>
/// Marks an RData field with the asset type and resource folders it may name; no behaviour.
/// </summary>
public class AllalorResourceAttributeField : PropertyAttribute
{
	public AllalorResourceAttributeField(Type aType, string[] aFolders)
	{
	}
}
