/*
 * Gives the caster a ticking heal for the outcome phase and, while it lasts, a burst heal with
 * knockback whenever HP falls to a set fraction of max HP. InitialisePhase builds two
 * HealEffectData objects from the phase data. ActivateEffects applies the regular heal and
 * subscribes to the caster's HPChanged event. OnMechHPChanged spends the critical heal under a
 * time-based cooldown, and ManagePhaseDone ends the heal and unsubscribes. InitialisePhase must
 * run first, because both handlers read m_TypedData.
 */
using UnityEngine;

public class HealingOutcome : ComboPowerOutcome
{
    HealingOutcomeData m_TypedData;

    HealEffectData m_HealEffectData;
    HealEffect m_HealEffect;
    HealEffectData m_CriticalHealData;

    /// <summary>
    /// Time.time of the last critical heal. Because it starts at zero, the first critical heal
    /// waits until Time.time passes the cooldown; with the default 3 s cooldown, Time.time 2 still
    /// counts as on cooldown.
    /// </summary>
    float m_LastCriticalHealTime;
    
    private bool IsCriticalHealOnCooldown
    {
        get { return (Time.time - m_LastCriticalHealTime) < m_TypedData.m_CriticalHealCooldown; }
    }

    /// <summary>
    /// The float cast makes the division floating-point. For example, 40 of 100 HP gives 0.4, which
    /// is at or below the default 0.5 level.
    /// </summary>
    private bool IsAtCriticalHealth { get { return ((m_Caster.HP / (float)m_Caster.MaxHP) <= m_TypedData.m_CriticalHealthLevel); } }

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as HealingOutcomeData;

        //Healing Data
        m_HealEffectData = new HealEffectData(m_TypedData.m_HealPerTick);
        m_HealEffectData.m_StatusClass = typeof(HealEffect);
        m_HealEffectData.m_Duration = m_TypedData.m_HealingDuration;
        m_HealEffectData.m_Tick = m_TypedData.m_HealTick;
        m_HealEffectData.m_PowerColor = m_PowerData.PowerColor;
        m_HealEffectData.m_PowerElement = m_PowerData.m_PowerElement;
        m_HealEffectData.m_StatusEffectFX = m_TypedData.m_HealingFX;
        m_HealEffectData.m_FadeTime = 2.0f;

        //Critical Heath Data
        m_CriticalHealData = new HealEffectData(m_TypedData.m_CriticalHealthRecovered);
        m_CriticalHealData.m_Caster = m_Caster;
        m_CriticalHealData.m_StatusClass = typeof(HealEffect);
        m_CriticalHealData.m_PowerColor = m_PowerData.PowerColor;
        m_CriticalHealData.m_PowerElement = m_PowerData.m_PowerElement;
        m_CriticalHealData.m_Duration = 1;
        m_CriticalHealData.m_Tick = 1;
        m_CriticalHealData.m_StatusEffectFX = m_TypedData.m_HealingFX;
        m_CriticalHealData.m_FadeTime = 2.0f;
    }

    public override void ActivateEffects()
    {
        m_HealEffect = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
        if (m_HealEffect != null)
        {
            m_HealEffect.Init(m_HealEffectData);
        }
        
        // The critical heal can trigger only between this subscription and its removal in
        // ManagePhaseDone.
        m_Caster.HPChanged += OnMechHPChanged;
    }

    private void OnMechHPChanged()
    {
        if (!IsCriticalHealOnCooldown && IsAtCriticalHealth)
        {
            // The cooldown is stamped before healing. If the heal itself raises HPChanged, that
            // re-entry finds the cooldown active.
            m_LastCriticalHealTime = Time.time;
            HealEffect healEff = m_Caster.AddStatusEffect<HealEffect>(m_PowerData.PowerColor, true);
            if (healEff != null)
                healEff.Init(m_CriticalHealData);
            GameAudioManager.Instance.Play2DSound(m_TypedData.m_CriticalHeal_SFX);

            PlayComboFX(m_TypedData.m_CriticalHealFX, m_Caster.Position, Vector3.zero, m_TypedData.m_CriticalHealDuration + m_TypedData.m_CriticalHealFadeoutDuration, m_TypedData.m_CriticalHealDuration);
            //Knock Back to enemies nearby
            FunctionUtil.uForEach(CombatEnemyUtil.FindEnemiesInRange(m_Caster.Position, m_TypedData.m_CriticalKnockbackRadius), delegate (CharacterController aCharacter)
            {
                // Each enemy found within the radius is pushed away from the caster's position.
                aCharacter.KnockBack(m_TypedData.m_CriticalKnockbackForce, m_Caster.Position, m_TypedData.m_CriticalKnockbackRadius);
            });
        }
    }
    

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Ends whichever HealEffect GetComponent finds on the caster, not the stored m_HealEffect.
        HealEffect healFX = m_Caster.GetComponent<HealEffect>();
        if (healFX != null)
        {
            healFX.EndEffect();
            m_HealEffect = null;
        }
        m_Caster.HPChanged -= OnMechHPChanged;
    }
}
