/*
 * Runs the placement stage of Raptor Bite. After a one-second delay it spawns four trap FX objects
 * at the configured transforms. It then checks them every frame and tells PowerActivationManager
 * the power is done once every trap is inactive. A cancel of this power kills each trap early.
 * Init must run first, since it supplies the power, data, caster and trap list that the coroutines
 * use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// Data
using BelmeZa;

public class RaptorBiteData : PowerData
{
    // - Prefab & Libray Assets -
    public RData m_ActivateFX;
    public RData m_TrapFX;
    public RData m_SnapFX;

    // - RaptorBite Specific Values -
    public float m_AttackPowerPercent = 5;
    /// <summary>
    /// Flat damage and attack-power percentage that RaptorBiteTrap copies into the HitData of each
    /// bite.
    /// </summary>
    public int m_FlatBaseDamage = 100;
}

public class RaptorBite : MonoBehaviour, IPoolableObject
{
    private const int NB_TRAPS = 4;

    /// <summary>
    /// Needs at least NB_TRAPS entries; trap i spawns at entry i.
    /// </summary>
    public Transform[] m_TrapsTransform;

    private RaptorBitePower mPower;
    private RaptorBiteData mTypedPowerData;
    private CharacterController mCaster;

    private List<RaptorBiteTrap> m_Traps;

    public void Init(RaptorBitePower aPower, RaptorBiteData aData, CharacterController aCaster)
    {
        mPower = aPower;
        mTypedPowerData = aData;
        mCaster = aCaster;

        m_Traps = new List<RaptorBiteTrap>();

        StartCoroutine(WaitAndPutTraps());

        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled += OnPowerCanceled;
    }

    void OnPowerCanceled(EPower aPower)
    {
        // The event fires for any canceled power, so cancels for other power ids are ignored.
        if (aPower != mTypedPowerData.GenericData.PowerID)
            return;
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
        if (m_Traps != null)
        {
            for (int i = 0; i < m_Traps.Count; i++)
            {
                m_Traps[i].Kill();
            }
        }
    }

    IEnumerator CheckPowerDone()
    {
        int numRaptorDead;

        while (true)
        {
            numRaptorDead = 0;

            for (int i = 0; i < m_Traps.Count; ++i)
            {
                if (!m_Traps[i].gameObject.activeInHierarchy)
                    ++numRaptorDead;
            }

            // A trap counts as dead once its GameObject is inactive in the hierarchy. When that
            // holds for every trap, the power is forced done and this watcher stops.
            if (numRaptorDead >= m_Traps.Count)
            {
                MonoSingleton<PowerActivationManager>.Instance.ForcePowerDone(mTypedPowerData.GenericData.PowerID);
                StopAllCoroutines();
            }

            yield return null;
        }
    }

    IEnumerator WaitAndPutTraps()
    {
        yield return new WaitForSeconds(1);

        MonoSingleton<AudioManager>.Instance.PlaySound("RaptorBite_Appear");

        for (int i = 0; i < NB_TRAPS; ++i)
        {
            // Each trap lives for the power's duration plus the fade wait and is drawn from the
            // Power pool.
            GameObject trap = FXManager.Instance.PlayFX(mTypedPowerData.m_TrapFX, m_TrapsTransform[i].position, Vector3.zero, mPower.GetDuration() + mTypedPowerData.m_WaitingTimeFadeParticules, "Power", mPower.GetDuration()).gameObject;

            RaptorBiteTrap raptor = trap.GetComponent<RaptorBiteTrap>();
            raptor.Init(mCaster, mTypedPowerData.GenericData);
            m_Traps.Add(raptor);
        }

        // Display raptor toys
        ShowTraps(true);

        StartCoroutine(CheckPowerDone());
    }

    public void ShowTraps(bool aShow)
    {
        for (int i = 0; i < m_Traps.Count; i++)
        {
            m_Traps[i].ShowRaptor(aShow);
        }
    }

    #region IPoolableObject implementation

    public void OnEnterPool()
    {
        // Unsubscribing here keeps a pooled instance from reacting to later cancels.
        MonoSingleton<PowerActivationManager>.Instance.PowerCanceled -= OnPowerCanceled;
    }

    public void OnExitPool()
    {
    }

    #endregion
}
