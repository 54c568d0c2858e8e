/*
 * Buffs a knight's crit chance, dealt-damage multiplier and flat damage and sets its power
 * element, unless ChallengeManager lists the knight's current power color as immune. m_BuffAdded
 * records whether the buff went on, so EffectDone removes exactly what Init added. The lion sound
 * is stopped in every case.
 */
using UnityEngine;

//---------------------------------------------------------------------------------------------
// LionOfBraveryEffect
//---------------------------------------------------------------------------------------------
public class LionOfBraveryEffect : StatusEffect
{
    //------------------------------------------------------ Variables
    public float m_CriticalMultiplier;
    public float m_DamageMultiplier;
    public int m_FlatBaseDamage;
    private bool m_BuffAdded = false;

    private CharacterController m_Target;
    private KnightController m_Knight;

    //------------------------------------------------------
    public override void Init(StatusEffectData aData)
    {
        base.Init(aData);
        m_BuffAdded = false;
        LionOfBraveryEffectData lEffectData = aData as LionOfBraveryEffectData;
        m_Target = lEffectData.m_Target;
        m_CriticalMultiplier = lEffectData.m_CriticalMultiplier;
        m_DamageMultiplier = lEffectData.m_DamageMultiplier;
        m_FlatBaseDamage = lEffectData.m_FlatBaseDamage;
        // Sets the duration from the data again after base.Init.
        mDuration = lEffectData.m_Duration;

        m_Knight = m_Target.GetComponent<KnightController>();
        if( m_Knight != null ) {
            // When the knight's current power color is in the immunity list, neither the element
            // nor the stat buffs are applied.
            if( !ChallengeManager.Instance.IsColorInImmunityList( m_Knight.CurrentPower.PowerColor ) ){
                m_Knight.m_PowerElement = lEffectData.m_PowerElement;
                ActivateEffect();
                m_BuffAdded = true;
            }
        }



    }

    /// <summary>
    /// Each stat is added with a positive value here and removed with the same value negated in
    /// EffectDone.
    /// </summary>
    void ActivateEffect()
    {
        m_Knight.AddCritChance(m_CriticalMultiplier);
        m_Knight.AddDealtDamageMultiplier(m_DamageMultiplier);
        m_Knight.AddFlatDamage(m_FlatBaseDamage);
    }

	protected override void EffectDone() {
        // A non-knight target or an immune color received no buff, so nothing is removed and the
        // element is left as it was.
        if (m_Knight != null && m_BuffAdded ) {
            m_Knight.m_PowerElement = null;
            m_Knight.AddCritChance(-m_CriticalMultiplier);
            m_Knight.AddDealtDamageMultiplier(-m_DamageMultiplier);
            m_Knight.AddFlatDamage(-m_FlatBaseDamage);
        }

        // Stops the lion sound whether or not the buff was applied.
        BelmeZa.AudioManager.Instance.StopSound("Power_LionOfBravery" ) ;

        base.EffectDone();
    }
}

public class LionOfBraveryEffectData : StatusEffectData
{
    public float m_CriticalMultiplier;
    public float m_DamageMultiplier;
    public int m_FlatBaseDamage;

    public CharacterController m_Target;
    //---------------------------------------------------------------------------------------------
    public LionOfBraveryEffectData() {
    }
}
