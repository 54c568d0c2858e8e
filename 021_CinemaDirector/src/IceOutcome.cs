/*
 * Shields the caster for the outcome phase. It adds a damage-reduction status for the phase
 * duration, a looping sound and a globe effect on the caster, and a reflect that sends part of
 * each received hit back to the hitter. ManagePhaseDone unsubscribes the reflect, stops the sound
 * and pools the globe.
 */
using UnityEngine;

public class IceOutcome : ComboPowerOutcome
{
    const string LOOP_SFX = "IceOutcomeLoop_SFX";
    const string REFLECT_SFX = "IceOutcomeKnockBack_SFX";
    const float FX_FADE_DURATION = 1.0f;

    IceOutcomeData mData;
    AudioObject mLoopSound;
    PlayingFX mIceGlobeFX;

    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);
        mData = aPhaseData as IceOutcomeData;
    }

    public override void ActivateEffects()
    {
        ReceivedDamageModifierEffect resistanceEffect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);
        resistanceEffect.Init(new ReceivedDamageModifierEffectData()
        {// static setup
            m_Caster = m_Caster,
            m_Duration = m_Duration,
            m_PowerColor = m_PowerData.PowerColor,
            m_PowerElement = m_PowerData.m_PowerElement,
            m_StatusClass = typeof(ReceivedDamageModifierEffect),
            DamageReduction = mData.m_DamageReductionPercent
        });

        mLoopSound = BelmeZa.MonoSingleton<GameAudioManager>.Instance.Play3DSoundWithParent(LOOP_SFX, m_Caster.transform, 1f, 0.0f);

        if (mLoopSound)
        {
            mLoopSound.SetPlayingCompleteCallback((BelmeZa.IAudioObject aAudioObject) => {
                mLoopSound = null;
            });
        }

        // Passes the full duration and the duration minus the fade-out; for example, 10 and 9 with
        // a 1 s fade.
        mIceGlobeFX = PlayComboFX(mData.m_IceGlobeShieldFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - mData.m_FadeOutTime);
        // Parented so the globe follows the caster.
        mIceGlobeFX.transform.SetParent(m_Caster.transform);
       
        //check hit event        
        m_Caster.OnReceiveHit += OnHitToReflect;        
    }

    void OnHitToReflect(HitData aHitData)
    {
        // Reflected damage is the received damage scaled, then truncated to int. For example, 75
        // at 0.2 gives 15, and 4 at 0.2 gives 0.
        HitData hitSh = new HitData((int)(aHitData.Damage * mData.m_DamageReflectedPercent), m_Caster, m_PowerData.m_PowerElement);
        hitSh.IsCrit = true;
        hitSh.HitSoundName = REFLECT_SFX;
        hitSh.PowerColor = m_PowerData.PowerColor;

        CharacterController hitter = aHitData.Hitter;
        hitter.ReceiveHit(hitSh);
    }
    
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        m_Caster.OnReceiveHit -= OnHitToReflect;

        if (mLoopSound)
        {
            // Passes 0 when the phase is canceled and 1 otherwise.
            mLoopSound.Stop( aIsPhaseCanceled ? 0f : 1f);
        }

        if (mIceGlobeFX)
        {
            mIceGlobeFX.AddToPool();
            mIceGlobeFX = null;
        }
    }
}
