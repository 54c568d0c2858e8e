/*
 * Makes the caster a shield for the rest of the phase. While active, it reflects part of each hit
 * back at the hitter and applies a received-damage modifier. ActivateEffects subscribes to the
 * caster's OnReceiveHit, starts the loop sound, spawns a following shield FX and adds the defense
 * effect. ManagePhaseDone undoes each of these.
 */
using UnityEngine;

using BelmeZa;

public class ProtectionOutcome : ComboPowerOutcome
{
    private ProtectionOutcomeData m_TypedData;
    private ReceivedDamageModifierEffect m_DefenseEffect;
    private AudioObject m_LoopSfx;
    private ProtectionOutcomeShield m_Shield;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        m_TypedData = aPhaseData as ProtectionOutcomeData;
    }

    public override void ActivateEffects()
    {
        m_Caster.OnReceiveHit += OnReceiveHit;
        AddLoopSfx();
        AddActivateFx(m_Caster.VisualTransform);
        AddDefenseEffect();
    }

    private void OnReceiveHit(HitData a_HitData)
    {
        // Reflected damage is the incoming damage times m_DamageReflectedRatio, rounded by
        // Mathf.RoundToInt. At 0.5, a 40 damage hit sends back 20, while 25 gives 12.5, which
        // rounds to the even 12.
        HitData hitData = new HitData(Mathf.RoundToInt(a_HitData.Damage * m_TypedData.m_DamageReflectedRatio), m_Caster, m_PowerData.m_PowerElement) { HitFX = m_TypedData.m_ImpactFx, FxPoolName = "Power" };
        a_HitData.Hitter.ReceiveHit(hitData);
    }

    private void AddLoopSfx()
    {
        m_LoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedData.m_LoopSfx);
        // The callback clears the field once the sound finishes, so ManagePhaseDone does not stop
        // a sound that has already ended.
        if (m_LoopSfx != null)
            m_LoopSfx.SetPlayingCompleteCallback(aAudioObject => { m_LoopSfx = null; });
    }

    private void AddActivateFx(Transform a_Transform)
    {
        PlayingFX playingFx = PlayComboFX(m_TypedData.m_ActivateFx, a_Transform.position, Vector3.zero, m_RemainingTime + 3, m_RemainingTime);
        // The FX follows the given transform through its SimpleFollow. Its shield component is
        // kept so that ManagePhaseDone can stop the trails later.
        playingFx.gameObject.GetComponent<SimpleFollow>().m_Target = a_Transform;
        m_Shield = playingFx.gameObject.GetComponent<ProtectionOutcomeShield>();
    }

    private void AddDefenseEffect()
    {
        m_DefenseEffect = m_Caster.GetComponent<ReceivedDamageModifierEffect>();

        // A modifier this caster already placed on itself is ended before a new one is added.
        if (m_DefenseEffect != null && m_DefenseEffect.Caster == m_Caster.gameObject)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }

        m_DefenseEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor);

        if (m_DefenseEffect != null)
        {
            ReceivedDamageModifierEffectData effectData = new ReceivedDamageModifierEffectData();
            effectData.m_StatusClass = typeof(ReceivedDamageModifierEffect);
            // The ratio comes from a field limited to -1..0 in the inspector (default -0.5) and is
            // passed as is. The effect lasts for the phase's remaining time.
            effectData.DamageReduction = m_TypedData.m_DamageReductionRatio;
            effectData.m_PowerElement = m_PowerData.m_PowerElement;
            effectData.m_PowerColor = m_PowerData.PowerColor;
            effectData.m_Duration = m_RemainingTime;
            effectData.m_Caster = m_Caster;
            m_DefenseEffect.Init(effectData);
        }
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        // Unsubscribing stops damage reflection as soon as the phase ends.
        m_Caster.OnReceiveHit -= OnReceiveHit;

        if (m_Shield != null)
        {
            // The shield's trails keep emitting for m_ActivateFxTrailWait (default 0.1 s) before
            // switching off.
            m_Shield.Stop(m_TypedData.m_ActivateFxTrailWait);
            m_Shield = null;
        }

        if (m_DefenseEffect != null)
        {
            m_DefenseEffect.EndEffect();
            m_DefenseEffect = null;
        }

        // A canceled phase calls Stop with no argument, while a normal end passes
        // m_LoopSfxFadeDuration (default 0.5).
        if (aIsPhaseCanceled)
        {
            if (m_LoopSfx != null)
                m_LoopSfx.Stop();
        }
        else
        {
            if (m_LoopSfx != null)
                m_LoopSfx.Stop(m_TypedData.m_LoopSfxFadeDuration);
        }
    }
}
