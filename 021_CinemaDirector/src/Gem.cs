/*
 * Holds one craftable gem: its color, tier, stud costs and power boost, plus runtime state hidden
 * from the inspector. Crafting spends the rarity and color studs through the challenge inventory
 * and marks the gem owned at full durability; AddGemPriceToInventory gives those studs back. The
 * 3D model comes from the FX pool per tier and is returned to it by PoolGem3D.
 */
using BelmeZa;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Gem {

	public EPowerColor m_Color;
	public EGemTier m_Tier;

	public List<EChallengeRarity> m_StudRarityRequirement;
	public List<EPowerColor> m_StudColorRequirement;

	public int m_PowerBoostAmount;
	[HideInInspector]
	public EGemEquipSlot m_EquippedSlot = EGemEquipSlot.NONE;

	[HideInInspector]
	public int m_Durability;
	[HideInInspector]
	public bool m_Owned;
	[HideInInspector]
	public GemObject m_GemObj;

	/// <summary>
	/// Does not check IsCraftable; callers test it first.
	/// </summary>
	public void Craft() {
		InventoryManager.Challenge.RemoveStuds(m_StudRarityRequirement);
		InventoryManager.Challenge.RemoveStuds(m_StudColorRequirement);
		GiveGem();
	}

	public void GiveGem() { 
		// Durability starts at the maximum that GetMaxDurability also reads from the tier data.
		m_Durability = MonoSingleton<CraftingManager>.Instance.GetGemTier(m_Tier).m_Durability;
		m_Owned = true;
	}

	public bool IsCraftable() {
		// Already owned gems are never craftable, even with enough studs.
		return !m_Owned && InventoryManager.Challenge.HasRessources(m_StudRarityRequirement) && InventoryManager.Challenge.HasRessources(m_StudColorRequirement);
	}

	public string GetName() {
		return m_Color + " " + m_Tier;
	}

	public int GetMaxDurability() {
		return MonoSingleton<CraftingManager>.Instance.GetGemTier(m_Tier).m_Durability;
	}

	public void PoolGem3D() {
		if (m_GemObj == null) return;
		MonoSingleton<FXManager>.Instance.AddToPool(m_GemObj.gameObject, "UISpecific", null);
	}

	public GemObject UnpoolGem3D() {
		// Tier1 is the default, so a tier outside the switch uses the tier 1 model.
		EFX lGemFx = EFX.CRAFTING_GEMTIER1;
		switch (m_Tier) {
		case EGemTier.Tier1: lGemFx = EFX.CRAFTING_GEMTIER1; break;
		case EGemTier.Tier2: lGemFx = EFX.CRAFTING_GEMTIER2; break;
		case EGemTier.Tier3: lGemFx = EFX.CRAFTING_GEMTIER3; break;
		case EGemTier.Tier4: lGemFx = EFX.CRAFTING_GEMTIER4; break;
		case EGemTier.Tier5: lGemFx = EFX.CRAFTING_GEMTIER5; break;
		}
		GameObject lGem = MonoSingleton<FXManager>.Instance.GetFromPool(FXToRDataMapper.Value[lGemFx], "UISpecific", false);
		m_GemObj = lGem.GetComponent<GemObject>();
		return m_GemObj;
	}

	/// <summary>
	/// Compares rarity stud counts first, then color stud counts. For example, 2 rarity studs
	/// against 3 gives true; 2 against 2 with 1 color stud each gives false.
	/// </summary>
	public bool IsCheaperThan(Gem aOtherGem) {
		if (aOtherGem.m_StudRarityRequirement.Count > m_StudRarityRequirement.Count) {
			return true;
		} else if (aOtherGem.m_StudRarityRequirement.Count == m_StudRarityRequirement.Count){
			return aOtherGem.m_StudColorRequirement.Count > m_StudColorRequirement.Count;
		}
		return false;
	}
	public void AddGemPriceToInventory() {
		InventoryManager.Challenge.AddStuds(m_StudRarityRequirement);
		InventoryManager.Challenge.AddStuds(m_StudColorRequirement);
	}
}
