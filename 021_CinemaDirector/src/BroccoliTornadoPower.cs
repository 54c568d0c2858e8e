/*
 * Casts the broccoli tornado. It starts a tornado sound and a tornado effect at a random point
 * near the caster, then hands that effect's BroccoliTornado component the caster's forward
 * direction, the data and the duration. When the power ends, it forwards the end to the tornado
 * and stops the sound.
 */
using System;
using UnityEngine;
using BelmeZa;

public class BroccoliTornadoPower : Power
{
    BroccoliTornadoData m_TypedPowerData;
    AudioObject m_TornadoSfx;
    PlayingFX m_TornadoFX;
    BroccoliTornado m_Tornado;

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as BroccoliTornadoData;
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        m_TornadoSfx = MonoSingleton<GameAudioManager>.Instance.Play2DSound(m_TypedPowerData.m_TornadoSfxLinkage);
        if (m_TornadoSfx != null)
        {
            // Clearing the field when the sound finishes keeps StopSFX from stopping a sound that
            // has already ended.
            m_TornadoSfx.SetPlayingCompleteCallback((audioObj) =>
                { m_TornadoSfx = null; });
        }

        float duration = GetDuration();
        m_TornadoFX = PlayPowerFX(m_TypedPowerData.m_TornadoFX, 
            GetSpawnPosition(), Vector3.zero, duration + m_TypedPowerData.m_WaitingTimeFadeParticules, duration, false);
        m_Tornado = m_TornadoFX.GetComponent<BroccoliTornado>();
        // This relies on the tornado effect prefab carrying a BroccoliTornado component.
        m_Tornado.Init(mCaster.transform.forward, mCaster, m_TypedPowerData, duration);
    }

    Vector3 GetSpawnPosition()
    {
        Vector3 casterPosition = mCaster.transform.position;
        Vector3 randomDirection = UnityEngine.Random.insideUnitSphere;
        // Flattening the random point keeps the offset horizontal, so with a spawn distance of 5
        // the tornado appears up to 5 units from the caster.
        randomDirection.y = 0;
        return casterPosition + randomDirection * m_TypedPowerData.m_SpawnDistance;
    }

    protected void StopSFX()
    {
        if (m_TornadoSfx != null)
        {
            m_TornadoSfx.Stop();
            m_TornadoSfx = null;
        }
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        if (m_Tornado != null)
        {
            m_Tornado.PowerDone(aIsPowerCanceled);
            m_Tornado = null;
        }
        StopSFX();
    }
}
