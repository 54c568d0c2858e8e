/*
 * Shows a clock effect on the caster, then after a delay paralyzes every targetable enemy for the
 * rest of the power's duration. Cast requests the cast with UnleashPower as its callback, and
 * UnleashPower starts the TimeBreach coroutine. The enemy list that coroutine collects is kept, so
 * ManagePowerDone can end each enemy's ParalyzedEffect when the power stops.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;
using System.Collections.Generic;

public class TimeBreachPower : Power
{
    private const float WAIT_DELAY_BEFORE_STOP = 5.5f;
    private TimeBreachData mTypedPowerData = null;

    private List<CharacterController> m_Enemies = null;

    private PlayingFX m_Fx = null;
    private AudioObject m_AppearSfx = null;

    public override void Cast()
    {
        mTypedPowerData = mPowerData.SpecificData as TimeBreachData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        StartCoroutine(TimeBreach());
    }

    private IEnumerator TimeBreach()
    {
        m_Fx = PlayPowerFX(
            mTypedPowerData.m_TimeFX,
            Vector3.zero,
            Vector3.zero,
            GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules,
            GetDuration());

        // The FX is spawned at the origin, then set to follow the caster at zero offset.
        m_Fx.SetFollowParent(mCaster.transform, Vector3.zero);
        m_Fx.transform.localPosition = Vector3.zero;

        m_AppearSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(mTypedPowerData.m_AppearSfxLinkage);
        if(m_AppearSfx != null)
        {
            // The reference is cleared when playback completes, so m_AppearSfx is null once the
            // sound has finished.
            m_AppearSfx.SetPlayingCompleteCallback((BelmeZa.IAudioObject aAudioObject) => {
                m_AppearSfx = null;
            });
        }

        yield return new WaitForSeconds(mTypedPowerData.m_DelayBeforeStop);

        // If the power ends during the delay, StopAllCoroutines stops the coroutine before this
        // line runs, and m_Enemies is not filled.
        m_Enemies = CombatEnemyUtil.GetTargetableEnemyList();

        for(int i = 0; i < m_Enemies.Count; ++i)
        {
            CharacterController enemy = m_Enemies[i];
            ParalyzedEffect paralyze = enemy.AddStatusEffect<ParalyzedEffect>(mPowerData.PowerColor);

            if(paralyze != null)
            {
                ParalyzedEffectData data = new ParalyzedEffectData();
                // Paralysis covers the time left after the delay; e.g. an 8 s duration and a 3 s
                // delay give 5 s.
                data.m_Duration = GetDuration() - mTypedPowerData.m_DelayBeforeStop;
                data.m_StatusClass = typeof(ParalyzedEffect);
                data.m_CCBehaviorVisual = EFX.STUNNED_FX;
                data.m_PowerColor = mPowerData.PowerColor;
                data.m_PowerElement = mPowerData.m_PowerElement;

                paralyze.Init(data);
            }

            // The slow FX goes only on enemies that are alive and not immune to status effects or
            // crowd control, and lasts for the manager's remaining power time plus the particle
            // fade.
            if(enemy.IsDead() == false
                && enemy.IsImmuneToStatusEffect == false
                && enemy.IsImmuneToCrowdControl == false)
            {
                PlayingFX fxSlow = PlayPowerFX(
                    mTypedPowerData.m_SlowFX,
                    enemy.transform.position,
                    Vector3.zero,
                    MonoSingleton<PowerActivationManager>.Instance.RemainingTime + mTypedPowerData.m_WaitingTimeFadeParticules,
                    MonoSingleton<PowerActivationManager>.Instance.RemainingTime);

                fxSlow.SetParent(enemy.transform);
            }
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        // Null when no enemy list was collected; enemies that are null are skipped.
        if(m_Enemies != null)
        {
            for(int i = 0; i < m_Enemies.Count; i++)
            {
                CharacterController enemy = m_Enemies[i];
                if(enemy != null)
                {
                    ParalyzedEffect paralyze = enemy.GetComponent<ParalyzedEffect>();
                    if(paralyze != null)
                    {
                        paralyze.EndEffect();
                    }
                }
            }
        }
    }
}
