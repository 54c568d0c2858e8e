using UnityEngine;

/// <summary>
/// Defender visual reference type, reused unchanged for the guardian.
/// </summary>
public class PebblerGuardianVisualReference : ScurrierDefenderVisualReference
{
}
