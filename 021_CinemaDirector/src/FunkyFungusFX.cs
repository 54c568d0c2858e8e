/*
 * Pooled behaviour on the fungus FX that times its own activation. Init turns off the sampler,
 * collider and effect zone, enables them again after m_WaitBeforeConfuse, and plays the smoke and
 * explosion sound after the color-adjusted power duration. Entering the pool stops both
 * coroutines, so a reused instance never fires leftover timers. OnExitPool does nothing, so Init
 * is needed on every spawn.
 */
using UnityEngine;
using System.Collections.Generic;
using BelmeZa;
using System.Collections;

public class FunkyFungusFX : MonoBehaviour, IPoolableObject
{
    #region Const
	private const string EXPLODE_SFX = "Explode_SFX";

    #endregion

    #region Attributes

    public SphereCollider   m_Collider;
    public EffectZone       m_EffectZone;
    public CollisionSampler m_Sampler;


    private FunkyFungusData m_Data;
    #endregion

    #region IPoolableObject

    /// <summary>
    /// Turns everything off first, so no collisions or effects happen during the wait.
    /// </summary>
    public void         Init(FunkyFungusData aData)
    {
        m_Data = aData;
        m_Sampler.enabled = false;
        m_Collider.enabled = false;
        m_EffectZone.enabled = false;
        StartCoroutine(WaitAndSpawnSmoke());
        StartCoroutine(WaitAndActivateEffectZone());

    }

    private IEnumerator WaitAndActivateEffectZone()
    {
        yield return new WaitForSeconds(m_Data.m_WaitBeforeConfuse);
        m_Sampler.enabled = true;
        m_Collider.enabled = true;
        m_EffectZone.enabled = true;
    }

    private IEnumerator WaitAndSpawnSmoke()
    {
        // Same color-adjusted duration the power uses, so the smoke appears as the fungus ends.
        yield return new WaitForSeconds(PowerUtil.GetDuration(m_Data.Duration, m_Data.GenericData.PowerColor));
        MonoSingleton<FXManager>.Instance.PlayFX(m_Data.m_SmokeFX, transform.position, Vector3.zero, 3.0f, "Power");
        MonoSingleton<GameAudioManager>.Instance.Play3DSound(EXPLODE_SFX, transform.position);
    }

    public void OnEnterPool()
    {
        StopAllCoroutines();
    }

    public void OnExitPool()
    {

    }
    #endregion
    #region Events

    #endregion
}
