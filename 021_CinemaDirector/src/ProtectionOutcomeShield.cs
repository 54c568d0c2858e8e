/*
 * Controls the trail emission of a pooled shield FX. Trails turn on when the FX leaves the pool.
 * Stop turns them off after a wait and restarts the wait if it is called again.
 */
using System.Collections;
using UnityEngine;

using BelmeZa;

public class ProtectionOutcomeShield : UnityBehaviour, IPoolableObject
{
    public FXReference m_FxReference;
    public int[] m_IdArray;
    private float m_WaitStop;

    public void Stop(float a_Wait)
    {
        StopCoroutine("WaitToStop");
        m_WaitStop = a_Wait;
        StartCoroutine("WaitToStop");
    }

    IEnumerator WaitToStop()
    {
        // The >= test runs at least one frame even with a zero wait, so Stop(0) switches the
        // trails off on the next frame.
        while (m_WaitStop >= 0)
        {
            m_WaitStop -= Time.deltaTime;
            yield return null;
        }

        Emit(false);
    }

    private void Emit(bool a_IsEmitting)
    {
        // Each id in m_IdArray selects a script from m_FxReference, which is cast to
        // MeleeWeaponTrail.
        for (int i = 0; i < m_IdArray.Length; i++)
        {
            (m_FxReference.GetSpecificScript(m_IdArray[i]) as MeleeWeaponTrail).Emit = a_IsEmitting;
        }
    }

    public void OnEnterPool()
    {
        StopCoroutine("WaitToStop");
        Emit(false);
    }

    public void OnExitPool()
    {
        Emit(true);
    }
}
