/*
 * Keeps the catalogue of gems, colors and tiers, and tracks whether each gem is owned, its
 * durability and which equip slot holds it. Queries filter m_Gem by ownership, color, tier or
 * slot, and the use methods lower durability; each time a fight unloads, equipped gems worn to
 * zero are dropped. For combat, LoadGemObj spawns a hidden model per equipped slot into
 * GemTransform, SetGemParent then attaches them to sockets, and PlayGemsFeedback plays effects on
 * them. Save data stores owned gems by their position in m_Gem, so that order must stay the same
 * between save and load.
 */
using BelmeZa;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public class CraftingManager : MonoSingleton<CraftingManager>, ISavedGameDataApplicator {
	public List<GemColor> m_GemColor;
	public List<GemTier> m_GemTier;
	public List<Gem> m_Gem;
	private List<Gem> m_CraftableGems;
    /// <summary>
    /// One model transform per equip slot, indexed by the slot's integer value and filled by
    /// LoadGemObj.
    /// </summary>
    private Transform[] m_GemTransform = new Transform[2];
    public Transform[] GemTransform {
        get { return m_GemTransform; }
    }

	protected override void Init() {
        // Hooked once at init so ClearUsedGem runs each time a fight is unloaded.
        MonoSingleton<CombatTransitionManager>.Instance.OnUnloadFight += ClearUsedGem;
	}

	public List<OwnedGemData> GetSaveData() {
		List<OwnedGemData> saveData = new List<OwnedGemData>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (!gem.m_Owned) continue;
			OwnedGemData gemData = new OwnedGemData();
			// The gem's position in m_Gem is its save key, and ApplyFromSaveGameData reads it back
			// as an index into the same list.
			gemData.m_Index = i;
			gemData.m_Durability = gem.m_Durability;
			gemData.m_SlotEquipped = (int) gem.m_EquippedSlot;
			saveData.Add(gemData);
		}
		return saveData;
	}
	//Reduce a gem's durability by the given amount
	public void UseGem(EPowerColor aColor, EGemTier aGemTier, int aUse) {
		// Finds the first gem matching both color and tier and changes only that one.
		Gem gem = GetGem(aColor, aGemTier);
		gem.m_Durability -= aUse;
	}

	public void EquipGem(Gem aGem, EGemEquipSlot aSlot) {
		bool previouslyEquipped = aGem.m_EquippedSlot != EGemEquipSlot.NONE;
		aGem.m_EquippedSlot = aSlot;
	}

	public void RegisterCraftableGem() {
		// Snapshot of the currently craftable gems; AddNewCraftableGemFlow and
		// RemoveOldCraftableGemFlow compare against it, so this must run before either of them.
		m_CraftableGems = GetCraftableGem();
	}		

	public void AddNewCraftableGemFlow() {
		List<Gem> tempGem = GetCraftableGem ();
		// Gems that became craftable since the snapshot get a notification flow; the snapshot
		// itself is not refreshed here.
		List<Gem> newGem = tempGem.Except(m_CraftableGems).ToList();
		for (int i = 0; i < newGem.Count; i++) {
			MonoSingleton<NotifIconManager>.Instance.AddFlow(newGem[i]);
		}
	}
	public void RemoveOldCraftableGemFlow() {
		List<Gem> tempGem = GetCraftableGem();
		// Gems in the snapshot that are no longer craftable, because they are now owned or fail
		// IsCraftable, lose their notification flow.
		List<Gem> oldGem = m_CraftableGems.Except(tempGem).ToList();
		for (int i = 0; i < oldGem.Count; i++) {
			MonoSingleton<NotifIconManager>.Instance.RemoveFlow(oldGem[i]);
		}
	}

	private List<Gem> GetCraftableGem() {
		List<Gem> craftableGem = new List<Gem> ();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (!gem.m_Owned && gem.IsCraftable()) {
				craftableGem.Add(gem);
			}
		}
		return craftableGem;
	}

	public List<Gem> GetOwnedGem() {
		List<Gem> ownedGem = new List<Gem>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (gem.m_Owned) {
				ownedGem.Add(gem);
			}
		}
		return ownedGem;
	}

	public void UseGems(List<Gem> aGem, int aUse = 1) {
		for (int i = 0; i < aGem.Count; i++) {
			Gem gem = aGem[i];
			UseGem(gem.m_Color, gem.m_Tier, aUse);
		}
	}

	public void UseAllEquippedGems(){
		UseGems(GetEquippedGem(), 1);
	}

	public void UseAllGems(int aUseCount){
		for (int i = 0; i < aUseCount; i++) {
			// Each of the aUseCount passes subtracts one, so every gem loses aUseCount
			// durability. Owned and
			// unowned gems are both affected.
			UseGems (m_Gem, 1);
		}
	}

	public List<Gem> GetEquippedGem() {
		List<Gem> equippedGem = new List<Gem>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (gem.m_EquippedSlot != EGemEquipSlot.NONE) {
				equippedGem.Add(gem);
			}
		}
		return equippedGem;
	}

	public List<Gem> GetEquipableGem(EGemEquipSlot aSlot) {
        int sizeof_EGemEquipSlot = 2;
        // Picks the other slot: with two slots, a slot value of 0 gives (0 + 3) % 2 = 1 and a
        // value of 1 gives (1 + 3) % 2 = 0.
        int slotIndexLeft = ((int)aSlot + sizeof_EGemEquipSlot + 1) % sizeof_EGemEquipSlot;
        EGemEquipSlot slotLeft = (EGemEquipSlot)slotIndexLeft;

		Gem equippedGem = GetSlotEquippedGem(slotLeft);
		// When the other slot is empty, the excluded color is NONE, so only gems of that color are
		// filtered out.
		EPowerColor equippedColor = (equippedGem != null)? equippedGem.m_Color : EPowerColor.NONE;
		List<Gem> equipableGem = new List<Gem>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			// Skipping the other slot's color keeps both slots from holding the same color.
			if (gem.m_Color == equippedColor) continue;
			if (gem.m_Owned) {
				// A gem already sitting in aSlot stays in the list so it can be reselected; gems
				// equipped in the other slot are left out.
				if (gem.m_EquippedSlot == EGemEquipSlot.NONE || gem.m_EquippedSlot == aSlot) {
					equipableGem.Add(gem);
				}
			}
		}

		return equipableGem;
	}

	public List<Gem> GetCraftedGems() {
		List<Gem> equipableGem = new List<Gem>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (gem.m_Owned) {
				equipableGem.Add(gem);
			}
		}
		return equipableGem;
	}

	public List<Gem> GetCraftedGemByColor(EPowerColor aGemColor) {
		List<Gem> ownedByColor = GetCraftedGems();

		if (ownedByColor.Count == 0) {
			return ownedByColor;
		}

		List<Gem> gemList = new List<Gem>();
		for (int i = 0; i < ownedByColor.Count; i++) {
			if (ownedByColor [i].m_Color == aGemColor) {
				gemList.Add (ownedByColor [i]);
			}
		}

		return gemList;
	}

	public List<Gem> GetGemByColor(EPowerColor aColor) {
		List<Gem> gemList = new List<Gem>();
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (gem.m_Color == aColor) {
				gemList.Add(gem);
			}
		}
		return gemList;
	}

	public void UnlockCheapestGemForOnboarding() {
		Gem cheapest = null;
		List<Gem> blueGem = GetGemByColor(EPowerColor.BLUE);
		// The cheapest blue gem is crafted after its price is first added to the inventory, so the
		// craft can be paid for; nothing happens if that gem is already owned.
		cheapest = CraftingManager.Instance.GetCheapestGemFromList(blueGem);
		if (!cheapest.m_Owned) {
			cheapest.AddGemPriceToInventory();
			cheapest.Craft();
		}
	}

	public Gem GetCheapestGemFromList(List<Gem> aGemList) {
		Gem cheapest = null;

		for (int i = 0 ; i < aGemList.Count; i++) {
			if (cheapest == null) {
				cheapest = aGemList[i];
			}
			else {
				// Replaces the pick whenever it is not cheaper, so on a tie the later gem in the
				// list wins; an empty list returns null.
				if (!cheapest.IsCheaperThan(aGemList[i])) {
					cheapest = aGemList[i];
				}
			}
		}
		return cheapest;
	}

	public List<Gem> GetNonCraftedGemsByColor(EPowerColor aGemColor) {
		// All gems of the color minus the owned gems of that color.
		return GetGemByColor(aGemColor).Except(GetCraftedGemByColor(aGemColor)).ToList();
	}

	public bool IsEveryGemCrafted() {
		// True only when every gem in the catalogue is owned, since crafted gems are counted from
		// m_Gem itself.
		return GetCraftedGems().Count == m_Gem.Count;
	}

	public bool UnequipSlot(EGemEquipSlot aSlot) {
		Gem gem = GetSlotEquippedGem(aSlot);
		if (gem == null) {
			return false;
		}
		gem.m_EquippedSlot = EGemEquipSlot.NONE;
		return true;
	}

	public Gem GetSlotEquippedGem(EGemEquipSlot aSlot) {
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			// Returns the first match in m_Gem order; asking for NONE returns the first unequipped
			// gem.
			if (gem.m_EquippedSlot != aSlot) continue;
			return gem;
		}
		return null;
	}

	public GemTier GetGemTier(EGemTier aGemTier) {
		for (int i = 0; i < m_GemTier.Count; i++) {
			GemTier gemTier = m_GemTier[i];
			if (gemTier.m_Tier == aGemTier) {
				return gemTier;
			}
		}
		return null;
	}

	public int GetEquippedPowerGemBoost(Gem aGem) {
        // The power list comes from the combo power setup when the next fight is a mech fight, and
        // from the inventory otherwise.
        bool IsNextCombatMech = MonoSingleton<CombatTransitionManager>.Instance.IsNextCombatMech;
        ReadOnlyCollection<EPower> powers;

        if (IsNextCombatMech) {
            powers = MonoSingleton<ComboPowerManager>.Instance.GetEquippedPowers();
        }
        else {
            powers = MonoSingleton<InventoryManager>.Instance.GetEquippedPowers();
        }
		
		int powerPercentageBoost = 0;
        int numberOfEquippedPower = powers.Count;
        for(int powerIndex = 0; powerIndex < numberOfEquippedPower; powerIndex++) {
			EPower power = powers[powerIndex];
			if ((EPower.NONE == power)) continue; //No power registered
			EPowerColor resolvedPowerColor = PowerUtil.GetPowerData(power).PowerColor;
			// Adds the gem's boost once per equipped power of the gem's color, so a gem with boost
			// 10 and two matching powers gives 20.
			powerPercentageBoost += GetGemPowerBoost(aGem, resolvedPowerColor);
		}

		return powerPercentageBoost;
	}
	
	public int GetEquippedGemPowerBoost(EPowerColor aGemColor) {
		List<Gem> equippedGem = GetEquippedGem();

		int powerPercentageBoost = 0;
		for (int i = 0; i < equippedGem.Count; i++) {
			powerPercentageBoost += GetGemPowerBoost(equippedGem[i], aGemColor);
		}

		return powerPercentageBoost;
	}

	public int GetGemPowerBoost(Gem aGem, EPowerColor aGemColor) {
		int powerPercentageBoost = (aGem.m_Color == aGemColor)? aGem.m_PowerBoostAmount : 0;
		return powerPercentageBoost;
	}

	public int GetEquippedGemPowerBySlot(EGemEquipSlot aSlot) {
		Gem equippedGem = GetSlotEquippedGem(aSlot);
		int powerPercentageBoost = equippedGem.m_PowerBoostAmount;
		return powerPercentageBoost;
	}

	public System.Collections.IEnumerator LoadGemObj() {

		List<Gem> equippedGem = GetEquippedGem();
		for (int i = 0; i < equippedGem.Count; i++)
        {
			Gem curGem = equippedGem[i];
			// The model asset comes from the gem's tier, while its color comes from the gem's
			// power color.
			RData gemData = GetGemTier(curGem.m_Tier).m_Gem;
			yield return gemData.Load();
            int index = (int)curGem.m_EquippedSlot;
			// Stored at the slot's integer value, so GemTransform[slot] matches the gem's equipped
			// slot; the model is kept inactive until SetGemParent attaches it.
			m_GemTransform[index] = (UnityEngine.Object.Instantiate((gemData.target as GameObject)) as GameObject).transform;
			m_GemTransform[index].gameObject.SetActive(false);
			m_GemTransform[index].GetComponent<GemObject>().SetColor(MonoSingleton<ChallengeManager>.Instance.GetStudColor(curGem.m_Color, true));
			if (m_GemTransform[index].GetComponent<GemObject>().HasFeedback()) {
				// Gems with feedback get one pooled cast feedback effect registered for combat.
				MonoSingleton<FXManager>.Instance.AddCombatSpecificPool(FXToRDataMapper.GetValue(EFX.GEM_POWER_CAST_FEEDBACK), 1, true);
			}
			gemData.Dispose();
		}
	}
	
	//Link the gem object to the correct socket internally
    public void SetGemParent(List<Transform> aGemParent) {
		if(aGemParent == null) return;
        int iMax = aGemParent.Count;
        for(int i = 0; i < iMax; i++) {
            // The i-th socket receives the gem for slot value i, and slots with no spawned model
            // are skipped.
            if(m_GemTransform[i] == null) continue;
            m_GemTransform[i].gameObject.SetActive(true);
            m_GemTransform[i].SetParent(aGemParent[i]);
            // Resetting local position, rotation and scale puts the gem exactly on the socket's
            // origin.
            m_GemTransform[i].localPosition = Vector3.zero;
            m_GemTransform[i].localRotation = Quaternion.identity;
            m_GemTransform[i].localScale = Vector3.one;
        }
    }

	public void ClearUsedGem() {
		List<Gem> equippedGems = GetEquippedGem();
		for (int i = 0; i < equippedGems.Count; i++) {
			Gem gem = equippedGems[i];
			// Only equipped gems are checked; one at zero durability or below stops being owned
			// and leaves its slot, and GetCraftableGem can list it again if IsCraftable allows.
			if (gem.m_Durability <= 0) {
				gem.m_Owned = false;
				gem.m_EquippedSlot = EGemEquipSlot.NONE;
			}
		}
	}

	/// <summary>
	/// Keeps at most one gem each in LEFT and RIGHT: the first in m_Gem order keeps the slot and
	/// any later one is unequipped.
	/// </summary>
	private void CheckEquippedGem() {
		bool leftGemEquipped = false;
		bool rightGemEquipped = false;
		List<Gem> equippedGems = GetEquippedGem();
		for (int i = 0; i < equippedGems.Count; i++) {
			Gem gem = equippedGems[i];
			if (gem.m_EquippedSlot == EGemEquipSlot.LEFT) {
				if (leftGemEquipped) {
					gem.m_EquippedSlot = EGemEquipSlot.NONE;
				}
				leftGemEquipped = true;
			}
			if (gem.m_EquippedSlot == EGemEquipSlot.RIGHT) {
				if (rightGemEquipped) {
					gem.m_EquippedSlot = EGemEquipSlot.NONE;
				}
				rightGemEquipped = true;
			}
		}
	}

	public GemColor GetGemColor(EPowerColor aGemColor) {
		for (int i = 0; i < m_GemColor.Count; i++) {
			GemColor gemColor = m_GemColor[i];
			if (gemColor.m_Color == aGemColor) {
				return gemColor;
			}
		}
		return null;
	}

	private Gem GetGem(EPowerColor aColor, EGemTier aGemTier) {
		for (int i = 0; i < m_Gem.Count; i++) {
			Gem gem = m_Gem[i];
			if (gem.m_Color == aColor && gem.m_Tier == aGemTier) {
				return gem;
			}
		}
		return null;
	}

	public void PlayGemsFeedback(EPower aPower) {
		GenericPowerData powerData = PowerUtil.GetPowerData(aPower);
		if (powerData == null) {
			return;
		}
		EPowerColor sourceColor = powerData.PowerColor;

		List<Gem> equippedGems = GetEquippedGem();
		for (int i = 0; i < equippedGems.Count; i++) {
			Gem gem = equippedGems[i];
			if (gem.m_Color != sourceColor) {
				continue;
			}
			// Looks up the spawned model by slot value; slots without one are skipped.
			Transform gemTransform = GemTransform[(int) gem.m_EquippedSlot];
			if (gemTransform == null) {
				continue;
			}
			Color color = MonoSingleton<ChallengeManager>.Instance.GetStudColor(sourceColor, true);
			color.a = 255f;
			GemObject gemObj = gemTransform.GetComponent<GemObject>();
			if (gemObj.HasFeedback()) {
				gemObj.PlayGemFeedback(color);
			}
		}
	}

    public void ApplyFromSaveGameData(SaveGameData aSaveData) {
        if(aSaveData.m_OwnedGemData != null) {
            for(int i = 0; i < aSaveData.m_OwnedGemData.Count; i++) {
                // m_Index points into m_Gem as written by GetSaveData; a gem already owned is
                // skipped, so the first entry for an index wins.
                Gem gem = m_Gem[aSaveData.m_OwnedGemData[i].m_Index];
                if(gem.m_Owned) continue;
			    gem.m_Owned = true;
			    gem.m_Durability = aSaveData.m_OwnedGemData[i].m_Durability;
			    gem.m_EquippedSlot = (EGemEquipSlot) aSaveData.m_OwnedGemData[i].m_SlotEquipped;
            }
        }

		// Run after loading so worn-out equipped gems are dropped and each slot keeps only one
		// gem.
		ClearUsedGem();
		CheckEquippedGem();
	}

	public void ApplyToSaveGameData(SaveGameData aSaveData) {
        aSaveData.m_OwnedGemData = GetSaveData();
	}

	public void MergeSaveGameData(SaveGameData aLocalSaveData, SaveGameData aCloudSaveData, SaveGameData aMergedSaveData) {
        // Local entries are taken first. For a cloud entry with the same index only the higher
        // durability is kept, and cloud-only entries are appended, so local durability 2 and cloud
        // durability 5 for index 3 give 5.
        aMergedSaveData.m_OwnedGemData = new List<OwnedGemData>();
        if(aLocalSaveData.m_OwnedGemData != null) {
            aMergedSaveData.m_OwnedGemData.AddRange(aLocalSaveData.m_OwnedGemData);
        }
        if(aCloudSaveData.m_OwnedGemData != null) {
            for(int i = 0; i < aCloudSaveData.m_OwnedGemData.Count; i++) {
                bool alreadyInLocal = false;
                for(int j = 0; j < aMergedSaveData.m_OwnedGemData.Count; j++) {
                    if(aMergedSaveData.m_OwnedGemData[j].m_Index == aCloudSaveData.m_OwnedGemData[i].m_Index) {
                        if(aMergedSaveData.m_OwnedGemData[j].m_Durability < aCloudSaveData.m_OwnedGemData[i].m_Durability) {
                            aMergedSaveData.m_OwnedGemData[j].m_Durability = aCloudSaveData.m_OwnedGemData[i].m_Durability;
                        }
                        alreadyInLocal = true;
                        break;
                    }
                }
                if(!alreadyInLocal) {
                    aMergedSaveData.m_OwnedGemData.Add(aCloudSaveData.m_OwnedGemData[i]);
                }
            }
        }
    }
}
