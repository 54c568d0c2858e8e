/*
 * Casts a healing tornado ahead of the caster. After the cast, UnleashPower plays a sound and an
 * activation effect at the spawn point and starts CreateTornado. That coroutine waits half a
 * second, spawns the tornado effect for the power's duration, waits another quarter second, then
 * finds and initialises the SpiritVortexTornado inside it. ManagePowerDone forwards the end of the
 * power only once that tornado is set.
 */
using System.Collections;
using UnityEngine;
using ObreVik;

public class SpiritVortexPower : Power
{
    #region Consts
    private const float ACTIVATION_FX_DURATION = 5.0f;
    private const float CREATION_DELAY = 0.5f;
    private const float DELAY = 0.25f; // Waits for the creation of tornado
    #endregion
    #region private variables
    private PlayingFX m_TornadoFX = null;
    private SpiritVortexTornado m_SpiritVortexTornado= null;
    private SpiritVortexData m_TypedPowerData = null;
    #endregion
    #region Power management

    public override void Cast()
    {
        m_TypedPowerData = mPowerData.SpecificData as SpiritVortexData;
        
        // Begin cast
        mCaster.CastPower(mPowerData.PowerID, UnleashPower);
    }

    public override void UnleashPower()
    {
        base.UnleashPower();
        BelmeZa.MonoSingleton<BelmeZa.AudioManager>.Instance.PlaySound("Power_SpiritVortex");
        // Spawn point is m_SpawnDistance along this power's forward.
        Vector3 pos = transform.position + transform.forward*m_TypedPowerData.m_SpawnDistance;
        // Play activation FX
        PlayPowerFX(m_TypedPowerData.m_FX_SpiritVortexActivate, pos, Vector3.forward, ACTIVATION_FX_DURATION + m_TypedPowerData.m_WaitingTimeFadeParticules, ACTIVATION_FX_DURATION);
        StartCoroutine(CreateTornado(pos));
    }

    protected IEnumerator CreateTornado(Vector3 aPos)
    {
        yield return new WaitForSeconds(CREATION_DELAY);

        // Lifetime is the full duration, with fading starting m_WaitingTimeFadeParticules before
        // the end.
        m_TornadoFX = PlayPowerFX(m_TypedPowerData.m_TornadoFX, aPos, Vector3.forward, GetDuration(), GetDuration() - m_TypedPowerData.m_WaitingTimeFadeParticules);
        yield return new WaitForSeconds(DELAY);
        m_SpiritVortexTornado = m_TornadoFX.GetComponentInChildren<SpiritVortexTornado>();
        m_SpiritVortexTornado.Init(mCaster.transform.forward, mCaster, m_TypedPowerData);
    }

    protected override void ManagePowerDone(bool aIsPowerCanceled)
    {
        if (m_SpiritVortexTornado!=null)
        {
            m_SpiritVortexTornado.PowerDone(aIsPowerCanceled);
        }
    }

    #endregion
}
