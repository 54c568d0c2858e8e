/*
 * Surrounds the caster with an aura and a swirl, then spawns an axe every m_SpawnDelay seconds for
 * most of the power's duration. UnleashPower builds one HitData that all axes share and starts the
 * spawn loop. ManagePowerDone stops the loop and the looping sound.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BelmeZa;

public class ShiningAxePower : Power
{
    private const string APPEAR_SFX = "ShiningAxeAppear_SFX";
    private const string LOOP_SFX = "ShiningAxeLoop_SFX";
    private const string HITS_SFX = "ShiningAxeHit_SFX";

    private ShiningAxeData m_PowerData;
    private HitData m_HitData;

    private AudioObject m_LoopSFX;

    /// <summary>
    /// Cached so the spawn loop reuses a single wait object instead of creating one per axe.
    /// </summary>
    private WaitForSeconds m_AxeCD;

    public override void Cast()
    {
        m_PowerData = mPowerData.SpecificData as ShiningAxeData;

        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();

        m_AxeCD = new WaitForSeconds(m_PowerData.m_SpawnDelay);

        m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(LOOP_SFX, mCaster.transform, 1f, 0f);
        if (m_LoopSFX != null)
        {
            // Nulls the field when the loop ends on its own, so ManagePowerDone does not stop an
            // audio object that has already finished.
            m_LoopSFX.SetPlayingCompleteCallback(delegate(BelmeZa.IAudioObject aAudioObject) { m_LoopSFX = null; });
        }

        PlayingFX aura = PlayPowerFX(m_PowerData.m_AuraFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        // Parenting the aura to the caster makes it move with them. The swirl instead follows
        // through its SimpleFollow target.
        aura.transform.SetParent(mCaster.transform);
        aura.SetFxColor(m_PowerData.m_AuraColors);

        PlayingFX swril = PlayPowerFX(m_PowerData.m_SwrilFX, mCaster.Position, Vector3.zero, GetDuration() + m_PowerData.m_WaitingTimeFadeParticules, GetDuration());
        swril.GetComponent<SimpleFollow>().m_Target = mCaster.transform;

        // Shared by reference with every axe spawned by this unleash.
        m_HitData = new HitData(m_PowerData.m_FlatBaseDmg, mCaster, mPowerData.m_PowerElement)
        {
            AttackPowerPercent = m_PowerData.m_AttackPower,
            HitFX = m_PowerData.m_HitFX,
            FxPoolName = "Power",
            HitSoundName = HITS_SFX,
            PowerColor = mPowerData.PowerColor,
        };

        StartCoroutine("SpawnAxes");
    }

    /// <summary>
    /// Waits one frame, then spawns only while more than m_SpawnDelay + m_AxeLifeTime remains. With
    /// the defaults, 1 + 5 = 6 seconds, so no axe is spawned once 6 or fewer seconds remain.
    /// </summary>
    private IEnumerator SpawnAxes()
    {
        yield return null;

        while ( PowerActivationManager.Instance.RemainingTime > ( m_PowerData.m_SpawnDelay + m_PowerData.m_AxeLifeTime ) )
        {
            GameAudioManager.Instance.Play3DSound(APPEAR_SFX, mCaster.Position, 0f, 500f);
            PlayingFX axeHolder = PlayPowerFX(m_PowerData.m_AxeFX, mCaster.Position, Vector3.zero, m_PowerData.m_AxeLifeTime);
            axeHolder.GetComponent<ShiningAxeAxe>().Init(m_PowerData, mCaster, m_HitData);

            yield return m_AxeCD;
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        StopAllCoroutines();

        if( m_LoopSFX != null )
        {
            // Passes 0 to Stop when the power is canceled and 1 when it finishes normally.
            m_LoopSFX.Stop( a_IsPowerCanceled ? 0f : 1f );
        }
    }
}
