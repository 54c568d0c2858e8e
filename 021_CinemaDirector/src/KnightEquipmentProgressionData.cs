/// <summary>
/// Holds the upgrade state of one piece of knight equipment: two stat modifier types with their
/// current, next-level and maximum bonuses, plus rarity, level and costs. UpdateNextLevelData
/// promotes the staged next-level bonuses to current ones and stages the bonuses and costs of the
/// entry passed in, while EndUpgrade raises Level. SetupAfterLoadedSaveGame rebuilds the bonuses
/// and costs from saved progression entries. ResetProgression puts the level, bonuses and rarity
/// back to their starting values.
/// </summary>
[System.Serializable]
public class KnightEquipmentProgressionData
{	
	/// <summary>
	/// This is not a constant
	/// </summary>
	public EEquipmentStatModifierCategory StatModifierCategory;
	public ECharacterStatsType FirstStatModifierType;
	public ECharacterStatsType SecondStatModifierType;	

	public float FirstStatBonus; 	
	public float SecondStatBonus;
	
	public ERarity Rarity;
	
	public float NextLevelFirstStatBonus;
	public float NextLevelSecondStatBonus;
	public int NextLevelCurrencyCost;
	public int NextLevelBlueprintCost;
	
	/// <summary>
	/// Starts at Count, which ResetProgression restores; only Weapon changes the blueprint total in
	/// GetBluePrintUsedForCurrentTier.
	/// </summary>
	public EBlueprintEquipmentSlotType SlotType = EBlueprintEquipmentSlotType.Count;
	public int Level = 1;
	public int MaxLevel;
	public float DisplayedBlueprintProgression;
	public int BlueprintCount = 2;
	public int UpgradeCost;
	
	public float FirstStatMaxBonus;
	public float SecondStatMaxBonus;
	
	/// <summary>
	/// Every level is bought with blueprints, so each level is a tier of its own, running up to the next level.
	/// </summary>
	public int CurrentTierMinLevel { get { return Level; } }
	public int CurrentTierMaxLevel { get { return Level + 1; } }
	
	public void ResetProgression()
	{
		SlotType = EBlueprintEquipmentSlotType.Count;
		Level = 1;
		FirstStatBonus = 0;
		SecondStatBonus = 0;
	
		FirstStatMaxBonus = 0;
		SecondStatMaxBonus = 0;
		
		NextLevelFirstStatBonus = 0;
		NextLevelSecondStatBonus = 0;
		
		MaxLevel = 0;
		DisplayedBlueprintProgression = 0;
		UpgradeCost = 0;
		
		Rarity = ERarity.BRONZE;
		BlueprintCount = 2;
		
		FirstStatMaxBonus = 0;
		SecondStatMaxBonus = 0;
	}
	
	
	/// <summary>
	/// Sums a series that starts at 1 blueprint, or 2 for Weapon, and grows by one for each level
	/// up to Level. For example, a Weapon at Level 3 gives 2+3+4=9, and any other slot gives
	/// 1+2+3=6. A Level of 0 or less gives 0.
	/// </summary>
	public int GetBluePrintUsedForCurrentTier()
	{
		int lBaseBlueprintCost = 1;
		
		if(SlotType == EBlueprintEquipmentSlotType.Weapon) 
			lBaseBlueprintCost++;
		
		int lTotalBlueprints = 0;
		
		int lBlueprintPerLevel = lBaseBlueprintCost;
		
		for(int i = 0; i < Level; i++)
		{
			lTotalBlueprints += lBlueprintPerLevel;
			lBlueprintPerLevel++;
		}
		
		return lTotalBlueprints;
	}
	
	public void UpdateMaxStatsValue(float aFirstMaxStatBonusValue, float aSecondMaxStatBonusValue)
	{
		FirstStatMaxBonus = aFirstMaxStatBonusValue;
		
		SecondStatMaxBonus = aSecondMaxStatBonusValue;
	}
	
	public void UpdateNextLevelStatsBonus(float aNextLevelFirstStatBonus, float aNextLevelSecondStatBonus)
	{
		NextLevelFirstStatBonus = aNextLevelFirstStatBonus;
		NextLevelSecondStatBonus = aNextLevelSecondStatBonus;
	}
	
	public void SetFirstStatModifierType(EEquipmentStatModifierCategory aCategory, ECharacterStatsType aType)
	{
		StatModifierCategory = aCategory;
		FirstStatModifierType = aType;
	}
	
	/// <summary>
	/// Both setters write the same StatModifierCategory, so whichever is called last decides it.
	/// </summary>
	public void SetSecondStatModifierType(EEquipmentStatModifierCategory aCategory, ECharacterStatsType aType)
	{
		StatModifierCategory = aCategory;
		SecondStatModifierType = aType;
	}
	
	public void SetItemRarity(EEquipmentRarity aRarity)
	{
		// The cast maps by underlying integer value, so a value keeps its meaning only if both
		// enums list rarities in the same order.
		ERarity lRarity = (ERarity) aRarity;
		
		Rarity = lRarity;
	}

	public void UpdateNextLevelData(ItemProgressionEntry aNextLevelData, int aMaxLevel )
	{		
		// Current bonuses must take the staged values before they are overwritten below, or the
		// bonuses would skip a level.
		FirstStatBonus = NextLevelFirstStatBonus;
		SecondStatBonus = NextLevelSecondStatBonus;
	 
		NextLevelCurrencyCost = aNextLevelData.CurrencyCost;
		NextLevelBlueprintCost = aNextLevelData.BlueprintCost;
		NextLevelFirstStatBonus = aNextLevelData.FirstBonus;
		NextLevelSecondStatBonus = aNextLevelData.SecondBonus;
		MaxLevel = aMaxLevel;
	}
	
	public void CompleteUpgrade()
	{
	}

	public void EndUpgrade()
	{		
		// Level changes only here; CompleteUpgrade leaves all state as it is.
		Level++;
	}
	
	public bool HasReachMaximumLevel()
	{
		// Uses equality, so a Level past MaxLevel returns false. So does Level 1 with the MaxLevel
		// of 0 left by ResetProgression.
		return Level == MaxLevel;
	}

	public float GetStatBonusByStatModifierType(ECharacterStatsType aStatModifierType)
	{
		float lStatBonus = 0;
		
		// The first type is checked first, so if both types are equal the first bonus wins; a type
		// matching neither gives 0.
		if (aStatModifierType == FirstStatModifierType)
		{
			lStatBonus = FirstStatBonus;
		}
		else if (aStatModifierType == SecondStatModifierType)
		{
			lStatBonus = SecondStatBonus;
		}		
		
		return lStatBonus;
	}

	 
	public void SetupAfterLoadedSaveGame (int aCurrentLevel, ItemProgressionEntry aCurrentLevelProgression, ItemProgressionEntry aNextLevelProgression = null)
	{
		FirstStatBonus = aCurrentLevelProgression.FirstBonus;
		SecondStatBonus = aCurrentLevelProgression.SecondBonus;
		 
		// With no next entry, each next-level value repeats the current entry, so the staged
		// bonuses and costs equal the current ones.
		NextLevelFirstStatBonus = aNextLevelProgression != null ? aNextLevelProgression.FirstBonus : aCurrentLevelProgression.FirstBonus ;
		NextLevelSecondStatBonus = aNextLevelProgression != null ? aNextLevelProgression.SecondBonus : aCurrentLevelProgression.SecondBonus;
		NextLevelBlueprintCost = aNextLevelProgression != null ? aNextLevelProgression.BlueprintCost : aCurrentLevelProgression.BlueprintCost;
		NextLevelCurrencyCost = aNextLevelProgression != null ? aNextLevelProgression.CurrencyCost : aCurrentLevelProgression.CurrencyCost;
	}
}
