/*
 * One stat line on the equipment screen: it shows a knight's current stat value and, on request,
 * the bonus the next equipment level would add. With slot progression data, the stat comes from
 * the slot's first or second modifier type plus the knight's equipment bonus from the progression
 * manager; without it, the inspector-set StatModifierType is read from the knight stats alone.
 * SetKnightType must be called first, because the equipment bonus lookup uses the stored knight
 * type.
 */
using UnityEngine;
using BelmeZa;

using TMPro;

public class KnightEquipmentStatView : MonoBehaviour
{
    public TextMeshProUGUI CurrentStatBar = null;
    public TextMeshProUGUI NextLevelStatBar = null;
    public ParticleSystem StatIconEffect = null;

    public EEquipmentStatModifierCategory StatModifierCategory;
    public ECharacterStatsType StatModifierType;
    /// <summary>
    /// When non-zero, values are multiplied by it before rounding; 0 shows the plain rounded value.
    /// Example: 0.15 with multiplier 100 shows 15.
    /// </summary>
    public int m_CustomDisplayMultiplier;

    private EKnightType mKnightType;

    public void ClearNextLevelDisplay()
    {
        NextLevelStatBar.gameObject.SetActive(false);
    }

    public void SetKnightType(EKnightType aKnightType)
    {
        mKnightType = aKnightType;
    }

    public EKnightType KnightType 
	{
		get { return mKnightType; }
	}
	
    public void UpdateDisplay(CharacterStats aKnightStats, KnightEquipmentProgressionData aSlotProgressionData, bool aIsFirstStat, bool aShowNextLevelData = false)
    {
        float statToDisplay = 0;
        float nextLevelStatBonus = 0;

        if(aSlotProgressionData != null)
        {
            ECharacterStatsType statModifierType = aIsFirstStat ? aSlotProgressionData.FirstStatModifierType : aSlotProgressionData.SecondStatModifierType;

            float statsValueToApply = GetKnightStatsValueByStatModifierType(aKnightStats, statModifierType);
            float currentEquipmentStatBonus = GetCurrentEquipmentStatBonus(statModifierType);
            float currentStatBonus = aIsFirstStat ? aSlotProgressionData.FirstStatBonus : aSlotProgressionData.SecondStatBonus;
            float nextLevelBonus = aIsFirstStat ? aSlotProgressionData.NextLevelFirstStatBonus : aSlotProgressionData.NextLevelSecondStatBonus;

            // The next-level text shows only the difference: current bonus 12 and next bonus 15
            // show +3.
            nextLevelStatBonus = nextLevelBonus - currentStatBonus;
            // Base knight stat plus the equipment bonus for that type; Speed gets no equipment
            // bonus because GetCurrentEquipmentStatBonus has no Speed case.
            statToDisplay = statsValueToApply + currentEquipmentStatBonus;
        }
        else
        {
            // Without progression data the next-level bonus stays 0.
            statToDisplay = GetKnightStatsValueByStatModifierType(aKnightStats, StatModifierType);
        }

        CurrentStatBar.text = FormatStat(statToDisplay);

        if (aShowNextLevelData)
        {
            NextLevelStatBar.text = "+" + FormatStat(nextLevelStatBonus);
            NextLevelStatBar.gameObject.SetActive(true);
        }
        else
        {
            NextLevelStatBar.gameObject.SetActive(false);
        }
        // Showing next-level data also restarts the icon effect; otherwise the next-level bar is
        // hidden.
        if(aShowNextLevelData)
            PlaySelectedEffect();
		else
			ClearNextLevelDisplay();
    }

    private string FormatStat(float aStat)
    {
        if (m_CustomDisplayMultiplier != 0)
        {
            // Mathf.RoundToInt rounds halves to the even integer, so 2.5 shows 2 and 3.5 shows 4.
            return Mathf.RoundToInt(aStat * m_CustomDisplayMultiplier).ToString();
        }

        return Mathf.RoundToInt(aStat).ToString();
    }

    private float GetKnightStatsValueByStatModifierType(CharacterStats aKnightStats, ECharacterStatsType aStatModifierType)
    {
        float result = 0;

        // Any type without a case here gives 0.
        switch (aStatModifierType)
        {
            case ECharacterStatsType.Attack:
                result = aKnightStats.AttackPower;
                break;
            case ECharacterStatsType.CriticalChance:
                result = aKnightStats.CriticalChance;
                break;
            case ECharacterStatsType.Defense:
                result = aKnightStats.Defense;
                break;
            case ECharacterStatsType.HitPoint:
                result = aKnightStats.MaxHP;
                break;
            case ECharacterStatsType.Speed:
                result = aKnightStats.Speed;
                break;
            default:
                break;
        }

        return result;
    }

    private float GetCurrentEquipmentStatBonus(ECharacterStatsType aStatType)
    {
        float statParamPoint = 0f;

        // The bonus is looked up for the stored knight type; Speed and other types without a case
        // give 0.
        KnightEquipmentProgressionManager progressionManager = MonoSingleton<ProgressionManager>.Instance.EquipmentProgression;

        switch (aStatType)
        {
            case ECharacterStatsType.Attack:
                statParamPoint = progressionManager.GetEquipmentBonus(mKnightType, ECharacterStatsType.Attack);
                break;
            case ECharacterStatsType.CriticalChance:
                statParamPoint = progressionManager.GetEquipmentBonus(mKnightType, ECharacterStatsType.CriticalChance);
                break;
            case ECharacterStatsType.Defense:
                statParamPoint = progressionManager.GetEquipmentBonus(mKnightType, ECharacterStatsType.Defense);
                break;
            case ECharacterStatsType.HitPoint:
                statParamPoint = progressionManager.GetEquipmentBonus(mKnightType, ECharacterStatsType.HitPoint);
                break;
        }

        return statParamPoint;
    }

    public void PlaySelectedEffect()
    {
        if (StatIconEffect != null)
        {
            // Stopping before Play restarts an effect that is already playing from its beginning.
            StatIconEffect.Stop();
            StatIconEffect.Play();
        }
    }
}
