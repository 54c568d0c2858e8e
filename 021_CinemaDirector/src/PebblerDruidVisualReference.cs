using UnityEngine;

/// <summary>
/// Shaman visual reference type, reused unchanged for the druid.
/// </summary>
public class PebblerDruidVisualReference : ScurrierShamanVisualReference
{
}
