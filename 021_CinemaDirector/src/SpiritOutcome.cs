/*
 * Outcome phase that builds two packages in InitialisePhase: a damage-over-time package of
 * always-crit hits at a fixed interval, each with an impact FX, and a received-damage modifier.
 * ActivateEffects starts a looping 2D sound and a caster glow, and spawns a dome FX parented to
 * the caster; the dome's SpiritOutcomeGhostDome receives both packages. ManagePhaseDone stops the
 * loop sound and tells the dome to end. InitialisePhase must run before ActivateEffects, because
 * the latter reads mData and both packages.
 */
using BelmeZa;
using UnityEngine;

public class SpiritOutcome : ComboPowerOutcome
{
    private SpiritOutcomeData mData;
    private DamageOverTimeData mDOTData;
    private ReceivedDamageModifierEffectData mWeakerData;
    private SpiritOutcomeGhostDome mGhostDome;
    private AudioObject mLoopSfx;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as SpiritOutcomeData;
        // Every dome tick is flagged as a crit and carries the dome hit sound name.
        HitData hitData = new HitData(mData.m_FlatDamage, m_Caster, aPowerData.m_PowerElement)
        {
            AttackPowerPercent = mData.m_AttackPowerPercent,
            PowerColor = aPowerData.PowerColor,
            IsCrit = true,
            HitSoundName = mData.m_DomeHitSFX
        };
        // The DOT lasts the phase duration and ticks every m_DomeHitDelay.
        mDOTData = new DamageOverTimeData()
        {
            m_Caster = m_Caster,
            HitFrequency = mData.m_DomeHitDelay,
            m_StatusClass = typeof(DamageOverTimeEffect),
            m_DamageIsPercent = false,
            m_Duration = m_Duration,
            m_HitData = hitData,
            m_PowerColor = aPowerData.PowerColor,
            m_PowerElement = aPowerData.m_PowerElement,
            m_OnHitCallback = delegate(CharacterController controller, HitData hitDatas)
            {
                // Called on each tick with the damaged character, so the impact FX plays at that
                // character's position.
                MonoSingleton<FXManager>.Instance.PlayFX(mData.m_ImpactFX, controller.Position, Vector3.zero, 1.5f, "Power", -1f, false, false);
            }
        };
        mWeakerData = new ReceivedDamageModifierEffectData()
        {
            m_Caster = m_Caster,
            m_Duration = mData.m_VulnerabilityDuration,
            m_PowerColor = aPowerData.PowerColor,
            m_PowerElement = aPowerData.m_PowerElement,
            m_StatusClass = typeof(ReceivedDamageModifierEffect),
            DamageReduction = PowerUtil.GetEffect(mData.m_VulnerabilityPercent, aPowerData.PowerColor)
        };
    }

    private void AddMechGlowEffect()
    {
        PlayingFX glowFX = PlayComboFX(mData.m_CastFX, m_Caster.Position, Vector3.zero, m_Duration, -1f);
        glowFX.SetFxColor(mData.m_OutcomeColorList);
        glowFX.transform.SetParent(m_Caster.transform);
    }

    public override void ActivateEffects()
    {
        mLoopSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_LoopSFX, 1f, 0f);
        
        // Play2DSound may return nothing; the completion callback is attached only when a sound
        // object exists.
        if (mLoopSfx)
        {
            mLoopSfx.SetPlayingCompleteCallback(delegate (IAudioObject aAudioObject)
            {
                aAudioObject = null;
            });
        }

        AddMechGlowEffect();
        // The dome fades from phase duration minus m_DomeFadeOut: a 10 s phase with the default 5
        // starts fading at 5 s.
        PlayingFX ghostContainer = PlayComboFX(mData.m_ShieldFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - mData.m_DomeFadeOut);
        ghostContainer.transform.SetParent(m_Caster.transform);
        mGhostDome = ghostContainer.GetComponent<SpiritOutcomeGhostDome>();
        mGhostDome.Init(mDOTData, mWeakerData);
    }

    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        if (mLoopSfx)
        {
            // Passes 0 when the phase was cancelled and 1 otherwise.
            mLoopSfx.Stop(aIsPhaseCanceled ? 0 : 1);
            mLoopSfx = null;
        }
        // Guarded because ActivateEffects may not have run before the phase ends.
        if (mGhostDome)
        {
            mGhostDome.KillDome();
        }
    }
}
