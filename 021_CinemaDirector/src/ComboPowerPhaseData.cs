/*
 * Base asset for every phase: a phase effect, resources to preload and a sound bank.
 */
using UnityEngine;
using BelmeZa;
using System.Collections.Generic;

public class ComboPowerPhaseData : ScriptableObject
{
	public RData m_PhaseFX;
    public List<PreloadingData> m_ToPreload;
    public RData m_SoundBankToLoad;
}
