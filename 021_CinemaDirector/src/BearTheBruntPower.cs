/*
 * Emits m_ShockwaveCount shockwaves from the caster, m_ShockwaveInterval seconds apart, each
 * hitting and knocking back the enemies in range 1.5 s after its effects start. UnleashPower
 * overwrites the data's Duration to fit that sequence, builds the shared HitData and starts
 * ManagePowerSequence. ManagePowerSequence launches one DoWaveAndHit coroutine per wave and then
 * forces the power done, and ManagePowerDone stops every running coroutine.
 */
using BelmeZa;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BearTheBruntPower : Power
{
    #region Sounds
    private const string APP = "Appear_SFX";
    private const string WAVE = "Shockwave_SFX";
    private const string HIT = "Hit_SFX";
    #endregion

    #region Durations
    private const float GENERIC_DURATION = 3f;
    private const float SHOCKWAVE_DURATON = 3.5f;
    private const float WAVE_DURATON = 1.5f;
    #endregion

    #region Objects
    private BearTheBruntData m_Data;
    private HitData m_HitData;
    #endregion

    #region WaitForSeconds
    /// <summary>
    /// The wave delay is fixed, so one cached instance is reused by every wave.
    /// </summary>
    private WaitForSeconds m_ShockwaveAnimationDelay = new WaitForSeconds(WAVE_DURATON);
    private WaitForSeconds m_ShockwaveDelay;
    #endregion





    #region Functions
    public override void Cast()
    {
        m_Data = mPowerData.SpecificData as BearTheBruntData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        // Example: 3 waves at a 2 s interval give 3*2+1 = 7 s, which matches the sequence: waves
        // at 0, 2 and 4 s, a final interval wait until 6 s, then 1 s more. This writes Duration on
        // the data object itself.
        m_Data.Duration = m_Data.m_ShockwaveInterval * m_Data.m_ShockwaveCount + 1;
        m_HitData = new HitData(m_Data.m_FlatDamage, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_Data.m_APPercent,
            PowerColor = mPowerData.PowerColor,
            HitSoundName = HIT,
            HitStrength = m_Data.m_HitStrength,
            HitFX = m_Data.m_ImpactFX,
            FxPoolName = "Power",
            HitFXColors = m_Data.m_HitFxColours
        };
        m_ShockwaveDelay = new WaitForSeconds(m_Data.m_ShockwaveInterval);
        this.StartCoroutine("ManagePowerSequence");
    }

    private IEnumerator ManagePowerSequence()
    {
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(APP, mCaster.Position);
        PlayingFX castFx = PlayPowerFX(m_Data.m_CastFX, mCaster.Position, Vector3.zero, GENERIC_DURATION);
        castFx.SetFxColor(m_Data.m_CastFxColours);
        castFx.SetParent(mCaster.transform);
        int count = 0;
        while (count < m_Data.m_ShockwaveCount)
        {
            count++;
            // Each wave runs as its own coroutine, so with an interval under 1.5 s several waves
            // are waiting to hit at once.
            this.StartCoroutine("DoWaveAndHit");
            yield return m_ShockwaveDelay;
        }
        yield return new WaitForSeconds(1f);
        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
    }

    private IEnumerator DoWaveAndHit()
    {
        float duration = GetDuration();
        PlayingFX bearIcon = PlayPowerFX(m_Data.m_BearIconFX, mCaster.Position, Vector3.zero, duration + m_Data.m_WaitingTimeFadeParticules, duration);
        bearIcon.SetParent(mCaster.transform);
        MonoSingleton<GameAudioManager>.Instance.Play2DSound(WAVE);
        PlayingFX wave = PlayPowerFX(m_Data.m_ShockwaveFX, mCaster.Position, Vector3.zero, m_Data.m_ShockwaveInterval + m_Data.m_WaitingTimeFadeParticules, m_Data.m_ShockwaveInterval);
        wave.SetParent(mCaster.transform);
        // Damage lands 1.5 s after the wave effect starts; if the power finishes first,
        // StopAllCoroutines cancels this wave's hit.
        yield return m_ShockwaveAnimationDelay;
        HitAndKnockbackEnemies();
    }
    
    private void HitAndKnockbackEnemies()
    {
        // Targets and caster position are taken when the hit lands, not when the wave started.
        List<CharacterController> enemies = CombatEnemyUtil.GetEnemiesInRange(mCaster.Position, m_Data.m_ShockwaveRange);
        for(int c = 0; c < enemies.Count; ++c)
        {
            CharacterController cc = enemies[c];
            cc.ReceiveHit(m_HitData);
            // Enemies are pushed along the direction from the caster to each of them, with
            // strength m_KnockbackStrength.
            cc.KnockBack(cc.Position - mCaster.Position, m_Data.m_KnockbackStrength);
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Cancels the sequence and every wave still waiting to hit.
        StopAllCoroutines();
        m_HitData = null;
    }
    #endregion
}
