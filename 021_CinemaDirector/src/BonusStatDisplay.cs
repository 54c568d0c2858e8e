/*
 * Fills one UI entry showing the stat bonus that belongs to a linked power. Setup picks the first
 * nonzero bonus field and shows it as a rounded percentage, or as +0% while the power is locked.
 * It also sets the matching stat icon, creates a power icon under a parent transform and fires an
 * animator trigger for the entry's slot. PlayFlashFx only restarts the selection particles.
 */
using UnityEngine;
using TMPro;

public class BonusStatDisplay : MonoBehaviour
{
    /// <summary>
    /// Both trigger names take a one-based slot number through string.Format, and Setup passes
    /// aIndex + 1, so index 0 gives MerlockBonus01_In or MerlockBonus01_IdleIn.
    /// </summary>
    const string TRIGGER_ACTIVE = "MerlockBonus0{0}_IdleIn";
    const string TRIGGER_ACTIVATE = "MerlockBonus0{0}_In";

    public TextMeshProUGUI m_StatBonusValue;
    public ParticleSystem m_SelectFX;
    public ImageIgloo m_StatIcon;
    public Transform m_PowerIconParent;
    public GameObject m_PowerIconPrefab;
    public Animator m_Animator;

    /// <summary>
    /// Setup sets this from the bonus fields; when every field is zero it keeps its previous value,
    /// and the label switch below uses that value.
    /// </summary>
    public ECharacterStatsType StatModifierType;

    public void Setup(LinkedMerlokPowers aLinkedMerlokPowers, int aIndex, bool aActivateFlashFx = false) // Index here the 0 based index
    {
        // The checks run in a fixed priority order, so when several bonuses are nonzero only the
        // first one in this chain is shown.
        if (aLinkedMerlokPowers.Attack_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.Attack;
        }
        else if (aLinkedMerlokPowers.Crit_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.CriticalChance;
        }
        else if (aLinkedMerlokPowers.Defense_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.Defense;
        }
        else if (aLinkedMerlokPowers.HP_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.HitPoint;
        }
        else if (aLinkedMerlokPowers.MemoryBitsEarned_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.MemoryBitDropModifier;
        }
        else if (aLinkedMerlokPowers.Movement_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.Speed;
        }
        else if (aLinkedMerlokPowers.XP_Bonus != 0.0f)
        {
            StatModifierType = ECharacterStatsType.XPModifier;
        }

        EPower merlokPower = aLinkedMerlokPowers.LinkedPower;
        // Get unlock state of the merlok power from the progressionManager
        bool isUnlocked = ProgressionManager.PowerProgressionManager.IsPowerUnlocked(aLinkedMerlokPowers.LinkedPower);

        // Overwrite value if power isnt unlocked
        switch (StatModifierType)
        {
            case ECharacterStatsType.Attack:
                // Bonuses are stored as fractions: 0.15 becomes RoundToInt(15.0) = 15 and shows as
                // +15%.
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.Attack_Bonus * 100.0f) : 0) +"%";
                break;
            case ECharacterStatsType.CriticalChance:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.Crit_Bonus * 100.0f) : 0) + "%";
                break;
            case ECharacterStatsType.Defense:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.Defense_Bonus * 100.0f) : 0) + "%";
                break;
            case ECharacterStatsType.HitPoint:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.HP_Bonus * 100.0f) : 0) + "%";
                break;
            case ECharacterStatsType.Speed:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.Movement_Bonus * 100.0f) : 0) + "%";
                break;
            case ECharacterStatsType.MemoryBitDropModifier:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.MemoryBitsEarned_Bonus * 100.0f) : 0) + "%";
                break;
            case ECharacterStatsType.XPModifier:
                m_StatBonusValue.text = "+" + (isUnlocked ? Mathf.RoundToInt(aLinkedMerlokPowers.XP_Bonus * 100.0f) : 0) + "%";
                break;
        }

        m_StatIcon.ChangeSprite(CharacterStats.GetStatSpriteName(StatModifierType));

        // A new icon is created on each Setup call, so calling Setup twice on the same display
        // adds a second icon under the parent.
        GameObject powerSlotCollection = Instantiate(m_PowerIconPrefab, m_PowerIconParent, false);
        PowerIconCollection powerIconCollection = powerSlotCollection.GetComponent<PowerIconCollection>();
        powerIconCollection.SetPower(merlokPower, false, false);

        // make the power merlock appropriate 
        powerIconCollection.AutoSetMerlokBorder();
        powerIconCollection.AutoCleanResource = false;

        if (isUnlocked)
        {
            powerIconCollection.SetIsUnlocked();
        }
        else
        {
            powerIconCollection.SetIsLocked();
        }

        // Forces a unit local scale under the parent, whatever scale the prefab had.
        powerIconCollection.transform.localScale = Vector3.one;

        // Locked powers get no trigger at all; unlocked powers play the intro trigger when a flash
        // is requested and the idle trigger otherwise.
        if (aActivateFlashFx && isUnlocked)
        {
            m_Animator.SetTrigger(string.Format(TRIGGER_ACTIVATE, aIndex + 1));
        }
        else if (isUnlocked)
        {
            m_Animator.SetTrigger(string.Format(TRIGGER_ACTIVE, aIndex + 1));
        }
    }

    public void PlayFlashFx()
    {
        if (m_SelectFX != null)
        {
            // Stopping first makes Play start the effect over even while it is still running.
            m_SelectFX.Stop();
            m_SelectFX.Play();
        }
    }
}
