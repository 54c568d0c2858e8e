/*
 * Drives the shield FX for one cast. It follows the caster every frame and lives for the
 * color-adjusted power duration. At the end it stops its particles, switches the owl objects to
 * their outgoing set, waits the fade time and returns itself to the pool. OnEnterPool resets the
 * owls, so a pooled instance starts the next cast in its initial state.
 */
using UnityEngine;
using System.Collections;
using BelmeZa;

public class ShieldOfSchoolingShieldFX : MonoBehaviour, IPoolableObject
{

    public ParticleSystem m_Shield;
    public ParticleSystem m_Aura;
    public GameObject[] m_OwlsActivate;
    public GameObject[] m_OwlsDeactivate;
    public GameObject[] m_OwlsLoop;
    
    private float m_Duration;
    private ShieldOfSchoolingData m_Data;

    /// <summary>
    /// The duration is recomputed from the data's base duration and power color. m_Data must be set
    /// before Update runs, because Update reads the caster through it.
    /// </summary>
    public void Init(ShieldOfSchoolingData aData)
    {
        m_Duration = PowerUtil.GetDuration(aData.Duration, aData.GenericData.PowerColor);
        m_Data = aData;

        StartCoroutine(WaitAndFade());
    }

    private void Update()
    {
        if(m_Data.m_Caster != null)
        {
            transform.position = m_Data.m_Caster.transform.position;
        }
    }

    /// <summary>
    /// true turns the deactivate owls on and the loop and activate owls off; false does the
    /// opposite, which is the state restored on entering the pool.
    /// </summary>
    private void SetOwlsActive(bool aTrigger)
    {
        for (int i = 0; i < m_OwlsLoop.Length; i++)
        {
            m_OwlsLoop[i].SetActive(!aTrigger);
        }
        for (int i = 0; i < m_OwlsDeactivate.Length; i++)
        {
            m_OwlsDeactivate[i].SetActive(aTrigger);
        }
        for (int i = 0; i < m_OwlsActivate.Length; i++)
        {
            m_OwlsActivate[i].SetActive(!aTrigger);
        }
    }

    private IEnumerator WaitAndFade()
    {
        // Waits one frame before the duration timer starts.
        yield return null;

        yield return new WaitForSeconds(m_Duration);

        PlayingFX fx = this.GetComponent<PlayingFX>();
        m_Shield.Stop();
        m_Aura.Stop();

        SetOwlsActive(true);

        // The owls' outgoing set plays during the fade time before the object is returned to the
        // pool.
        yield return new WaitForSeconds(m_Data.m_WaitingTimeFadeParticules);

        if (fx != null)
        {
            fx.AddToPool();
        }
    }

    public void OnEnterPool()
    {
        StopAllCoroutines();
        SetOwlsActive(false);
    }

    public void OnExitPool()
    {

    }
}
