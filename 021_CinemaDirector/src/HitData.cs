/*
 * Carries one hit from attacker to target: damage inputs, power, bonus and visual or sound
 * options. The Damage getter combines a random roll, power scaling, bonus damage and the hitter's
 * multiplier each time it is read. Instances can be reused through ResetHitData and ResetHitter.
 * Only the damage fields, hitter, elements and bonus are reset; the public flags and FX fields
 * keep their values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BelmeZa;

public class HitData
{
    public Color DamageColor = Color.clear;
    public string FxPoolName = "CombatGeneric";
    public string HitSoundName = string.Empty;

    public bool m_IsFromKnightOrMech = false;
    public bool IsCrit = false;
    public bool IsCharged = false; // for knight
    public bool IsComboFinalHit = false;
    public bool IsDash = false;
    public bool isShockwave = false;
    public bool m_ShowDamageText = true;

    public EPowerColor PowerColor = EPowerColor.NONE;
    public float AttackPowerPercent = 0.0f;
    public bool TargetImmuneToPower = false;
    public RData HitFX = null;
    public List<FXColor> HitFXColors = new List<FXColor>();
    public EHitStrength HitStrength = EHitStrength.WEAK;
    public EPower MerlokPowerWeakness;

    private int m_FlatDamage;
    private int m_MinDamage;
    private int m_DamageRange;
    private int m_BonusDamage;
    private List<EElement> m_DamageElement;
    private CharacterController m_Hitter; // null for forbidden

    /// <summary>
    /// Min and range are zero, so the base damage before power equals aDamage exactly.
    /// </summary>
    public HitData(int aDamage, CharacterController aHitter = null, List<EElement> aDamageElement = null)
    {
        m_FlatDamage = aDamage;
        m_MinDamage = 0;
        m_DamageRange = 0;
        m_Hitter = aHitter;
        m_DamageElement = aDamageElement;
        m_BonusDamage = 0;
    }

    public HitData(int aFlatDamage, int aMinDamage, int aDamageRange, CharacterController aHitter, List<EElement> aDamageElement)
    {
        m_FlatDamage = aFlatDamage;
        m_MinDamage = aMinDamage;
        m_DamageRange = aDamageRange;
        m_Hitter = aHitter;
        m_DamageElement = aDamageElement;
        m_BonusDamage = 0;
    }

    /// <summary>
    /// change hitter
    /// </summary>
    public void ResetHitter(CharacterController aHitter = null, List<EElement> aDamageElement = null)
    {
        if (aHitter != null)
        {
            m_Hitter = aHitter;
        }

        if (aDamageElement != null)
        {
            m_DamageElement = aDamageElement;
        }

        m_BonusDamage = 0;
    }

    /// <summary>
    /// re-use HitData
    /// </summary>
    public void ResetHitData(int aFlatDamage, int aMinDamage = 0, int aDamageRange = 0, CharacterController aHitter = null, List<EElement> aDamageElement = null)
    {
        m_FlatDamage = aFlatDamage;
        m_MinDamage = aMinDamage;
        m_DamageRange = aDamageRange;
        if (aHitter != null)
        {
            m_Hitter = aHitter;
        }

        if (aDamageElement != null)
        {
            m_DamageElement = aDamageElement;
        }

        m_BonusDamage = 0;
    }

    /// <summary>
    /// Bonus accumulates until the next reset and is added after power scaling but before the
    /// hitter multiplier.
    /// </summary>
    public void AddBonusDamage(int aBonusDamage)
    {
        m_BonusDamage += aBonusDamage;
    }

    /// <summary>
    /// this is outside logic for power
    /// compute damage from randomly produced damage + current powers
    /// </summary>
    public int Damage
    {
        get
        {
            // Random.Range with ints excludes the upper bound, so the roll is 0..m_DamageRange
            // inclusive. For example, flat 10, min 5 and range 3 give 15 to 18. Every read rolls
            // again, so read Damage once per hit.
            int lDamage = m_FlatDamage + (m_MinDamage + UnityEngine.Random.Range(0,m_DamageRange+1));

            // apply the power calc method
            int lProcDamage;
            // A ForbiddenBoss hitter with a nonzero percent ignores the rolled damage: PowerUtil
            // receives 0 plus the boss itself.
            if (Hitter is ForbiddenBoss && AttackPowerPercent != 0.0f)
            {
                lProcDamage = PowerUtil.GetDamage(0, AttackPowerPercent, EPowerColor.NONE, Hitter as ForbiddenBoss);
            }
            else if (PowerColor != EPowerColor.NONE && AttackPowerPercent != 0.0f)
            {
                lProcDamage = PowerUtil.GetDamage(lDamage, AttackPowerPercent, PowerColor);
            }
            else
            {
                lProcDamage = lDamage;
            }

            // The multiplier applies only when a hitter is set and the target is not immune. For
            // example, 20 damage plus bonus 4 at multiplier 1.5 gives (int)36.0 = 36; the cast
            // truncates any fraction.
            if (Hitter && !TargetImmuneToPower)
            {
                return (int)((lProcDamage + m_BonusDamage) * Hitter.GetDamageMultiplier());
            }
            else
            {
                return lProcDamage + m_BonusDamage;
            }
        }
    }

    public List<EElement> DamageElement
    {
        get { return m_DamageElement; }
        set { m_DamageElement = value; }
    }

    /// <summary>
    /// can be null for forbidden
    /// </summary>
    public CharacterController Hitter
    {
        get { return m_Hitter; }
    }

    public int FlatDamage
    {
        get { return m_FlatDamage; }
        set { m_FlatDamage = value; }
    }

    public int MinDamage
    {
        get { return m_MinDamage; }
        set { m_MinDamage = value; }
    }
}
