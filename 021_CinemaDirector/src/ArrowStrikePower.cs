/*
 * Calls down a rain of arrows. UnleashPower shows an activation FX on the caster for
 * ARROW_STRIKE_ACTIVATION_TIME seconds and starts WaitArrowFall. After m_TimeBeforeArrowsFall,
 * that coroutine drops the rain on the closest enemy, or m_PowerRange ahead of the caster if there
 * is none, and gives the rain's EffectZone a poison damage-over-time status. ManagePowerDone stops
 * the coroutine and the fall sound.
 */
using System.Collections;
using UnityEngine;
using BelmeZa;

public class ArrowStrikePower : Power
{
    private ArrowStrikeData m_TypedPowerData;
    private PlayingFX m_ArrowRain_FX;
    private PlayingFX m_ArrowActivationFX;

    private const string ARROW_FALL_SOUNDS = "Arrows_Fall";
    private const string ARROW_STRIKE_SOUNDS = "ArrowStrike_SFX";

    /// <summary>
    /// Seconds the activation FX is shown, separate from the power's duration.
    /// </summary>
    private const float ARROW_STRIKE_ACTIVATION_TIME = 2;

    //--------------------------------------------------------------------------

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as ArrowStrikeData;

        // Call KnightController.CastPower()
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    //--------------------------------------------------------------------------

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_ArrowActivationFX = PlayPowerFX(
            m_TypedPowerData.m_ArrowStrikeActivator,
            transform.position,
            Vector3.zero,
            ARROW_STRIKE_ACTIVATION_TIME + m_TypedPowerData.m_WaitingTimeFadeParticules,
            ARROW_STRIKE_ACTIVATION_TIME,
            m_TypedPowerData.m_WantDissolveSpawnIn);

        // Parented through the transform setter, which keeps its world position while it follows
        // the caster.
        m_ArrowActivationFX.transform.parent = mCaster.transform;

        StartCoroutine(WaitArrowFall());
        // The same sound name is played again at the rain's position; ManagePowerDone stops it by
        // this name.
        MonoSingleton<AudioManager>.Instance.PlaySound(ARROW_FALL_SOUNDS);
    }

    //--------------------------------------------------------------------------

    IEnumerator WaitArrowFall()
    {
        yield return new WaitForSeconds(m_TypedPowerData.m_TimeBeforeArrowsFall);

        // Searched from this power's own position, not the caster's.
        CharacterController closestEnemy = CombatEnemyUtil.GetClosestEnemy(transform.position); 
        Vector3 spawnPos;

        if (closestEnemy != null)
        {
            spawnPos = closestEnemy.transform.position;
        }
        else
        {
            // Fallback when no enemy is found: m_PowerRange ahead of the caster along its facing,
            // 4 units by default.
            spawnPos = transform.position + (mCaster.transform.forward * m_TypedPowerData.m_PowerRange);
        }

        // The rain's timing starts here, after the wait, from the data's Duration plus the fade
        // time.
        m_ArrowRain_FX = PlayPowerFX(
            m_TypedPowerData.m_ArrowRain,
            spawnPos,
            Vector3.zero,
            m_TypedPowerData.Duration + m_TypedPowerData.m_WaitingTimeFadeParticules,
            m_TypedPowerData.Duration
        );

        MonoSingleton<AudioManager>.Instance.PlaySound(ARROW_FALL_SOUNDS, m_ArrowRain_FX.transform.position);

        EffectZone effectZone = m_ArrowRain_FX.GetComponent<EffectZone>();

        // Each hit deals m_HitFlatBaseDamage (75 by default) plus m_HitAttackPowerPercent and
        // carries the strike sound.
        HitData hitData = new HitData(m_TypedPowerData.m_HitFlatBaseDamage, mCaster, mPowerData.m_PowerElement)
        {
            PowerColor = mPowerData.PowerColor,
            AttackPowerPercent = m_TypedPowerData.m_HitAttackPowerPercent,
            HitSoundName = ARROW_STRIKE_SOUNDS,
        };

        // Hits tick at m_HitFrequency, while poison, once applied, ticks at m_PoisonFrequency for
        // m_PoisonDuration; the chance goes through PowerUtil.GetEffect with the power colour
        // before use.
        PoisonDamageOverTimeData poisonDamageOverTimeData = new PoisonDamageOverTimeData()
        {
            HitFrequency = m_TypedPowerData.m_HitFrequency,
            m_HitData = hitData,
            m_Caster = mCaster,
            m_StatusClass = typeof(PoisonDamageOverTimeEffect),
            m_PowerColor = mPowerData.PowerColor,
            m_ChanceToApplyPoison = PowerUtil.GetEffect(m_TypedPowerData.m_ChanceToApplyPoison, mPowerData.PowerColor),
            m_PoisonHitFequency = m_TypedPowerData.m_PoisonFrequency,
            m_PoisonDuration = m_TypedPowerData.m_PoisonDuration

        };

        // The zone on the rain FX carries the status from here on.
        effectZone.AddStatus(poisonDamageOverTimeData);

    }

    //--------------------------------------------------------------------------
    
    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        // Stopping WaitArrowFall means a power that ends during the wait never spawns the rain.
        StopAllCoroutines();

        MonoSingleton<AudioManager>.Instance.StopSound(ARROW_FALL_SOUNDS);
    }
}
