/*
 * Serializable tier data: durability and gem resource for one tier.
 */
using BelmeZa;
using UnityEngine;

[System.Serializable]
public class GemTier {
	public EGemTier m_Tier;
	public int m_Durability;
	public RData m_Gem;
}
