/*
 * Runs the water outcome phase on the caster. InitialisePhase plays the appear FX and sounds and
 * starts two coroutines. One heals the caster every m_HealFrequency seconds. The other waits 0.75
 * s, attaches a water shield FX and adds a damage-reduction effect that lasts the phase duration.
 * ActivateEffects does nothing; ManagePhaseDone stops both coroutines and fades out the loop
 * sound.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class WaterOutcome : ComboPowerOutcome
{
    #region "Fields
    WaterOutcomeData mData;
    private PlayingFX mWaterShield;
    ReceivedDamageModifierEffectData mDamageReductionData;
    HealEffectData mHealData;
    #endregion

    private AudioObject mLoopySFX;

    #region Combo power methods
    public override void InitialisePhase(ComboPowerPhaseData aPhaseData, GenericPowerData aPowerData)
    {
        base.InitialisePhase(aPhaseData, aPowerData);

        mData = aPhaseData as WaterOutcomeData;

        mHealData = new HealEffectData(mData.m_HealthRegenPercent);
        // Must be assigned before HealMech starts, because the coroutine yields this object.
        mHealWait = new WaitForSeconds(mData.m_HealFrequency);

        SetDamageReductionData();

        PlayComboFX(mData.m_SphereAppearFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - 1);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_SphereAppearSFX, 1f, 0);
        mLoopySFX = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mData.m_HealLoopSFX, 1f, 0);
        // Clearing the reference on completion keeps ManagePhaseDone from fading out a finished
        // sound.
        if (mLoopySFX != null) mLoopySFX.SetPlayingCompleteCallback((aAudioObject) => { mLoopySFX = null; });

        StartCoroutine("HealMech");
        StartCoroutine("StartSphereFX");
    }

    WaitForSeconds mHealWait;
    WaitForSeconds mSphereWait = new WaitForSeconds(.75f);
    IEnumerator HealMech()
    {
        // The first heal comes after one interval, not immediately; healing repeats until
        // StopAllCoroutines runs.
        while (true)
        {
            yield return mHealWait;
            m_Caster.Heal(mHealData);
        }
    }

    IEnumerator StartSphereFX()
    {
        yield return mSphereWait;
        mWaterShield = PlayComboFX(mData.m_WaterShieldFX, m_Caster.Position, Vector3.zero, m_Duration, m_Duration - 1);
        // Parenting to the caster keeps the shield with the caster as it moves.
        mWaterShield.transform.SetParent(m_Caster.transform);
        ReceivedDamageModifierEffect effect = m_Caster.AddStatusEffect<ReceivedDamageModifierEffect>(m_PowerData.PowerColor, true);
        if (effect) effect.Init(mDamageReductionData);
    }
    protected override void CoroutineUpdate()
    {

    }

    void SetDamageReductionData()
    {
        mDamageReductionData = new ReceivedDamageModifierEffectData()
        {
            DamageReduction = PowerUtil.GetEffect(mData.m_DamageReductPercent, m_PowerData.PowerColor),
            m_Duration = m_Duration,
            m_Caster = m_Caster,
            m_PowerColor = m_PowerData.PowerColor
        };
    }
    public override void ActivateEffects()
    {

    }
    public override void ManagePhaseDone(bool aIsPhaseCanceled)
    {
        StopAllCoroutines();

        // A cancelled phase fades out over 0, a normal end over 1.
        if (mLoopySFX != null) mLoopySFX.FadeOut(aIsPhaseCanceled ? 0 : 1);
    }
    #endregion
}
