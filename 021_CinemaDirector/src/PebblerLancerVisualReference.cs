using UnityEngine;

/// <summary>
/// Spearmaster visual reference type, reused unchanged for the lancer.
/// </summary>
public class PebblerLancerVisualReference : ScurrierSpearmasterVisualReference
{
}
