using UnityEngine;

/// <summary>
/// Marks a power data RData field with the name of the resource it binds to; no behaviour.
/// </summary>
public class RLinkAttribute : PropertyAttribute
{
	public RLinkAttribute(string aName)
	{
	}
}
