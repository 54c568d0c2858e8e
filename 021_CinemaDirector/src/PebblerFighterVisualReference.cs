using UnityEngine;

/// <summary>
/// Warrior visual reference type, reused unchanged for the fighter.
/// </summary>
public class PebblerFighterVisualReference : ScurrierWarriorVisualReference
{
}
