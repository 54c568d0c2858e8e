/*
 * Casts the sand tornado. The caster plays the cast and then calls UnleashPower. A coroutine then
 * plays the activation FX, waits the creation delay, spawns the tornado FX and starts its
 * SandTornado component and a looping sound attached to it. ManagePowerDone stops that coroutine,
 * passes the end to the tornado and, on cancel, stops the loop sound.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class SandTornadoPower : Power
{
    private const string TORNADO_SFX = "Power_SandTornado";

    private SandTornadoData m_TypedPowerData;
    private PlayingFX m_TornadoFX;
    private SandTornado m_SandTornado;
    private HitData m_HitData;
    private AudioObject m_LoopSFX = null;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SandTornadoData;
        // UnleashPower is passed as the callback, so the tornado starts only after the caster's
        // cast step.
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        StartCoroutine(StartTornado());
    }

    private IEnumerator StartTornado()
    {
        // The activation FX lasts 2 seconds plus the fade time; with a fade of 1 that is 3
        // seconds.
        PlayPowerFX(m_TypedPowerData.m_SandTornadoActivateFX, mCaster.transform.position, Vector3.zero, 2.0f + m_TypedPowerData.m_WaitingTimeFadeParticules, 2.0f, false);

        yield return new WaitForSeconds(m_TypedPowerData.m_CreateTornadoDelay);

        // The tornado FX lives for the power's remaining time at that moment, which the creation
        // delay has already reduced.
        m_TornadoFX = PlayPowerFX(m_TypedPowerData.m_TornadoFX, mCaster.transform.position, Vector3.zero, RemainingTime);

        // The tornado FX prefab must carry a SandTornado component, because Init is called on it
        // right away.
        m_SandTornado = m_TornadoFX.GetComponent<SandTornado>();

        m_HitData = new HitData(m_TypedPowerData.m_FlatBaseDamage, mCaster, mPowerData.m_PowerElement);
        m_HitData.PowerColor = mPowerData.PowerColor;
        m_HitData.AttackPowerPercent = m_TypedPowerData.m_DamageAttackPercent;

        m_SandTornado.Init(mCaster.transform.forward, mCaster, m_TypedPowerData, RemainingTime, m_TornadoFX, m_HitData);

        m_LoopSFX = GameAudioManager.Instance.Play3DSoundWithParent(TORNADO_SFX, m_SandTornado.transform);

        if (m_LoopSFX != null)
        {
            // Clears the field when the sound finishes, so ManagePowerDone does not stop a
            // finished sound.
            m_LoopSFX.SetPlayingCompleteCallback(delegate(IAudioObject aAudioObject)
            {
                m_LoopSFX = null;
            });
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        // If the power ends during the creation delay, this stops the coroutine and no tornado is
        // made.
        StopAllCoroutines();

        if (m_SandTornado != null)
        {
            m_SandTornado.PowerDone(aIsPowerCanceled);
            m_SandTornado = null;
        }

        if (aIsPowerCanceled && m_LoopSFX != null)
        {
            // The sound is detached from the tornado's transform before it is stopped.
            m_LoopSFX.transform.parent = null;
            m_LoopSFX.Stop(aIsPowerCanceled ? 0.0f : 1.0f);
            m_LoopSFX = null;
        }
    }
}
