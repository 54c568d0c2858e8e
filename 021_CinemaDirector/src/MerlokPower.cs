/*
 * Abstract base for a power that runs only during a fight: once the caster's cast animation
 * reports back, it plays a combat camera FX, makes the caster invulnerable, and switches on a
 * passive effect that each subclass defines. Cast runs the subclass Init, then passes OnCastDone
 * as the caster's callback. OnCastDone either unleashes the power or, outside a fight, forces the
 * power done one frame later. m_MerlokData is set only by DetermineAvailablePowers, and
 * UnleashPower reads it, so that call must happen before unleashing. ManagePowerDone undoes the
 * camera, aura sound, passive effect, coroutines and smoke FX.
 */
using System.Collections;
using System.Collections.Generic;
using BelmeZa;
using UnityEngine;

public abstract class MerlokPower : Power
{
    /// <summary>
    /// Has the same indices as GenericData.m_LinkedPowers. An entry is true only when progression
    /// reports that linked power as unlocked; the others keep the default false.
    /// </summary>
    protected bool[] m_AvailablePowers;
    protected float m_WaitingTimeFadePowerVFX;
    MerlokPowerData m_MerlokData;
    protected PlayingFX m_PowerSmokeFX;
    protected AudioObject m_AuraSfx = null;

    MerlokPowerCamera m_Camera = null;

    protected abstract void Init();
    protected abstract void DetermineFullPowerDuration();
    protected abstract void ActivatePassiveEffect();
    protected abstract void DeactivatePassiveEffect();

    public override void Cast()
    {
        Init();
        mCaster.CastPower(mPowerData.PowerID, OnCastDone);
    }

    protected void DetermineAvailablePowers(MerlokPowerData aData)
    {
        m_MerlokData = aData;
        m_AvailablePowers = new bool[aData.GenericData.m_LinkedPowers.Length];

        for (int iPower = 0; iPower < aData.GenericData.m_LinkedPowers.Length; iPower++)
        {
            if (MonoSingleton<ProgressionManager>.Instance.PowerProgression.IsPowerUnlocked(aData.GenericData.m_LinkedPowers[iPower].LinkedPower) == true)
            {
                m_AvailablePowers[iPower] = true;
            }
        }
    }

    public void OnCastDone()
    {
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing == true)
        {
            UnleashPower();
        }
        else
        {
            StartCoroutine(DelayedForcePowerDone());
        }
    }

    IEnumerator DelayedForcePowerDone()
    {
        // Waits one frame so ForcePowerDone runs after the current OnCastDone call has returned,
        // not inside it.
        yield return null;

        MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        yield break;
    }

    public override void UnleashPower()
    {
        if (MonoSingleton<EnemySpawnManager>.Instance.IsFightOngoing == false)
        {
            MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mPowerData.PowerID);
        }
        else
        {
            // The FX lifetime and invulnerability cover the camera pause plus an out and an in
            // transition, with 0.1 s spare. For example, a 3 s camera duration and a 0.5 s
            // transition give 3 + 1 + 0.1 = 4.1 s.
            float duration = m_MerlokData.m_MerlokCameraDuration + MerlokPowerCamera.TransitionDuration * 2 + 0.1f;

            PlayingFX fx = MonoSingleton<FXManager>.Instance.PlayFX(m_MerlokData.m_MerlokCombatCam, mCaster.transform.position, Vector3.zero, duration, "Power");
            m_Camera = fx.GetComponentInChildren<MerlokPowerCamera>();
            if (m_Camera != null)
            {
                // The camera holds between its out and in transitions for the configured camera
                // duration.
                m_Camera.m_PauseBetweenOutAndIn = m_MerlokData.m_MerlokCameraDuration;
            }
            mCaster.SetInvulnerable(duration);
            ActivatePassiveEffect();
            base.UnleashPower();
        }
    }

    protected override void ManagePowerDone(bool a_IsPowerCanceled)
    {
        if (m_Camera != null)
        {
            m_Camera.StopMerlokCamera();
        }
        if (m_AuraSfx != null)
        {
            m_AuraSfx.Stop();
            m_AuraSfx = null;
        }
        DeactivatePassiveEffect();

        // Also cancels a pending DelayedForcePowerDone.
        StopAllCoroutines();

        // The smoke FX is stopped and released only while its object is active; otherwise the
        // reference is kept.
        if (m_PowerSmokeFX != null && m_PowerSmokeFX.gameObject.activeSelf == true)
        {
            m_PowerSmokeFX.Stop();
            m_PowerSmokeFX = null;
        }
    }
}
