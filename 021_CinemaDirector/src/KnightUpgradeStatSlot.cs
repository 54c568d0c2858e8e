/*
 * Shows one stat value, an optional plus-bonus for the next equipment level, and a selection
 * particle effect. With progression data, UpdateDisplay takes the base stat from CharacterStats
 * and adds the equipment bonus for the stored knight type. It then scales the sum by a modifier
 * from the progression manager and formats it with FormatStat.
 */
using UnityEngine;
using TMPro;
using BelmeZa;

public class KnightUpgradeStatSlot : MonoBehaviour
{
	public TextMeshProUGUI m_StatValue;
	public TextMeshProUGUI m_StatBonusValue;
	public ParticleSystem m_SelectFX;
	public EEquipmentStatModifierCategory StatModifierCategory;
	public ECharacterStatsType StatModifierType;
	/// <summary>
	/// When nonzero, displayed values are multiplied by this before rounding, so a chance of 0.25
	/// with multiplier 100 shows 25.
	/// </summary>
	public int m_CustomDisplayMultiplier = 0;
	
	private EKnightType mKnightType;

	public void ClearNextLevelDisplay()
	{
		m_StatBonusValue.gameObject.SetActive(false);
	}

	public void SetKnightType(EKnightType aKnightType)
	{
		mKnightType = aKnightType;
	}

	public EKnightType KnightType
	{
		get { return mKnightType; }
	}
	
	public void UpdateDisplay(CharacterStats aKnightStats, KnightEquipmentProgressionData aSlotProgressionData, 
	                          bool aIsFirstStat, bool aShowNextLevelData = false, bool aIsSpeedStat = false)
	{
		float knightStatValue = 0f;
		float statBonus = 0f;

		if (aSlotProgressionData != null)
		{
			ECharacterStatsType characterStatsType = ECharacterStatsType.None;
			if (aIsSpeedStat)
			{
				characterStatsType = ECharacterStatsType.Speed;
			}
			else 
			{
				characterStatsType = aIsFirstStat ? aSlotProgressionData.FirstStatModifierType : aSlotProgressionData.SecondStatModifierType;
			}
			float statBase = GetKnightStatsValueByStatModifierType(aKnightStats, characterStatsType);
			float equipStatBase = GetCurrentEquipmentStatBonus(characterStatsType);
			// Current and next-level bonuses come from the progression's first or second stat, and
			// the plus value is their difference: 15 minus 10 shows +5.
			float currentStatBonus = aIsFirstStat ? aSlotProgressionData.FirstStatBonus : aSlotProgressionData.SecondStatBonus;
			float nextLevelBonus = aIsFirstStat ? aSlotProgressionData.NextLevelFirstStatBonus : aSlotProgressionData.NextLevelSecondStatBonus;
			statBonus = nextLevelBonus - currentStatBonus;
			knightStatValue = statBase + equipStatBase;

			float merlokPowerValue = ProgressionManager.Instance.KnightProgression.FindMerlokPowerStatModifier(characterStatsType);
			// The modifier scales the summed value: base 100, equipment 20 and modifier 0.1 give
			// 132.
			knightStatValue += knightStatValue * merlokPowerValue;
		}
		else
		{
			// Without progression data, only the slot's own stat type is shown, with no equipment
			// bonus or modifier, and the bonus stays zero.
			knightStatValue = GetKnightStatsValueByStatModifierType(aKnightStats, StatModifierType);
		}
		
		m_StatValue.text = FormatStat(knightStatValue);
		
		if (aShowNextLevelData)
		{
			m_StatBonusValue.text = "+" + FormatStat(statBonus);
			m_StatBonusValue.gameObject.SetActive(true);
		}
		else
		{
			m_StatBonusValue.gameObject.SetActive(false);
		}

		if (aShowNextLevelData)
			PlaySelectedEffect();
		else
			ClearNextLevelDisplay();
	}
	
	private string FormatStat(float aStat)
	{
		if (m_CustomDisplayMultiplier != 0)
		{
			// Mathf.RoundToInt rounds halves to the even integer, so 2.5 shows as 2.
			return Mathf.RoundToInt((aStat * m_CustomDisplayMultiplier)).ToString();
		}
		else
		{
			return Mathf.RoundToInt(aStat).ToString();
		}
	}
	
	private float GetKnightStatsValueByStatModifierType(CharacterStats aKnightStats, ECharacterStatsType aStatModifierType)
	{
		float statValue = 0f;
		
		// Stat types without a case, such as None, give 0.
		switch(aStatModifierType)
		{
		case ECharacterStatsType.Attack:
			statValue = aKnightStats.AttackPower;
			break;
		case ECharacterStatsType.CriticalChance:
			statValue = aKnightStats.CriticalChance;
			break;
		case ECharacterStatsType.Defense:
			statValue = aKnightStats.Defense;
			break;
		case ECharacterStatsType.HitPoint:
			statValue = aKnightStats.MaxHP;
			break;
		case ECharacterStatsType.Speed:
			statValue = aKnightStats.Speed;
			break;
		}
		
		return statValue;
	}

	private float GetCurrentEquipmentStatBonus(ECharacterStatsType aStatType)
	{
		float statValue = ProgressionManager.Instance.EquipmentProgression.GetEquipmentBonus(mKnightType, aStatType);
		return statValue;
	}

	public void PlaySelectedEffect()
	{
		if (m_SelectFX != null)
		{
			// Stopping before playing restarts the effect from its beginning, even if it is
			// already running.
			m_SelectFX.Stop();
			m_SelectFX.Play();
		}
	}
}
