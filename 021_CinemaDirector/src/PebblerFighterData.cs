using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

#pragma warning disable 0649

/// <summary>
/// Warrior data plus the colours used to tint the fighter's impact effect.
/// </summary>
public class PebblerFighterData : ScurrierWarriorData
{	
	// Hit FXColor
	public List<FXColor> m_HitFXColors;
}
